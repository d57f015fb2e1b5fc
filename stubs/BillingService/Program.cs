// Stand-in for the biller's remote SOAP billing server (the ASMX endpoint of Constants.SoapUrl),
// which can't be had here. It answers SOAP 1.1 calls on POST /billingservice/BillingService.asmx
// from the data in data.json (or the file given with --data), kept in memory while it runs.
// Start: dotnet run --project stubs/BillingService --urls http://127.0.0.1:PORT
using System.Xml.Linq;
using BillingService;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var billing = new Billing(File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
var app = builder.Build();
XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
XNamespace tempuri = "http://tempuri.org/";

app.MapPost("/billingservice/BillingService.asmx", async (HttpContext context) =>
{
    var request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
    var call = request.Root?.Element(soap + "Body")?.Elements().FirstOrDefault();
    var operation = call?.Name.LocalName;
    var result = call == null ? null : billing.Invoke(operation, call.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value));
    var body = result == null
        ? new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", "Unknown operation " + operation))
        : new XElement(tempuri + (operation + "Response"), new XElement(tempuri + (operation + "Result"), result));
    var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body));
    return Results.Content(envelope.ToString(), "text/xml; charset=utf-8", null, result == null ? 500 : 200);
});
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Billing server listening on " + string.Join(", ", app.Urls)));
app.Run();
