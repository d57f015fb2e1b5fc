// Part of the stand-in for the phone platform head: it starts the app as a platform does and
// shows it in the terminal. After each command it prints the top page's visible views and the
// alert or action sheet that waits for an answer. Commands, one a line:
//   type NAME TEXT   types TEXT into the named entry or editor, one character at a time
//   tap NAME|TEXT    taps a button by name or text, or a view with a tap gesture by name
//   pick LIST ROW    picks a row of the named list by number (from 1) or by one of its values
//   answer TEXT      answers the alert or chooses the action-sheet option with that text
//   back             the hardware back button
//   quit             ends the app, as does the end of the input
// Each command runs after the previous one's server replies and page updates have settled; then
// one second passes for timers and animations.
using BillApp;
using BillApp.Data;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class Terminal
    {
        readonly UiLoop loop = new UiLoop();
        readonly Queue<object> dialogs = new Queue<object>();
        App app;

        public static void Main() => new Terminal().Run(Console.In);

        public void Run(TextReader input)
        {
            SynchronizationContext.SetSynchronizationContext(loop);
            Device.PlatformServices = new PlatformServices(loop);
            Ticker.SetDefault(loop.Ticker);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<INetworkConnection, NetworkConnection>();
            DependencyService.Register<IVersion, AppVersion>();
            // A platform shows these as native dialogs. Here the arguments only wait in the queue,
            // oldest first, until an answer command sets their result.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => dialogs.Enqueue(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => dialogs.Enqueue(sheet));
            try
            {
                App.Vers = DependencyService.Get<IVersion>().Version;
                App.Pltform = Device.RuntimePlatform;
                App.TodoManager = new TodoItemManager(new AwaitedSoapService(new SoapService(), loop));
                var url = Environment.GetEnvironmentVariable("BILLAPP_SOAP_URL");
                if (!string.IsNullOrEmpty(url))
                    Constants.SoapUrl = url;
                app = new App();
                // As a platform does, the page covered or uncovered by a modal page disappears or
                // appears.
                app.ModalPushing += (sender, e) => Top.SendDisappearing();
                app.ModalPushed += (sender, e) =>
                {
                    e.Modal.IsPlatformEnabled = true;
                    e.Modal.SendAppearing();
                };
                app.ModalPopping += (sender, e) => e.Modal.SendDisappearing();
                app.ModalPopped += (sender, e) => Top.SendAppearing();
                app.MainPage.IsPlatformEnabled = true;
                app.SendStart();
                app.MainPage.SendAppearing();
                Show();
                string line;
                while ((line = input.ReadLine()) != null && line.Trim() != "quit")
                {
                    Console.WriteLine("> " + line);
                    if (!Execute(line.Trim()))
                        break;
                    Show();
                }
            }
            catch (Exception error)
            {
                Console.WriteLine("The app stopped: " + error);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        Page Top => app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;

        /// <summary>Runs one command; false when the app is left.</summary>
        bool Execute(string line)
        {
            var parts = line.Split(' ', 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : "";
            if (dialogs.Count > 0 && parts[0] != "answer" && parts[0] != "")
            {
                Console.WriteLine("Answer the " + (dialogs.Peek() is AlertArguments ? "alert" : "action sheet") + " first.");
                return true;
            }
            switch (parts[0])
            {
                case "":
                    break;
                case "type":
                    var field = argument.Split(' ', 2);
                    if (Find(field[0]) is InputView input && input.IsEnabled)
                    {
                        input.Text = "";
                        foreach (var character in field.Length > 1 ? field[1] : "")
                            input.Text += character;
                    }
                    else
                        Console.WriteLine("No enabled entry named " + field[0] + ".");
                    break;
                case "tap":
                    var view = Find(argument) ?? Views(Top).OfType<Button>().FirstOrDefault(b => b.Text == argument);
                    if (view is Button button)
                    {
                        if (button.IsEnabled)
                            button.SendClicked();
                        else
                            Console.WriteLine("The button " + argument + " is disabled.");
                    }
                    else if (view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                        tap.SendTapped(view);
                    else
                        Console.WriteLine("Nothing to tap named " + argument + ".");
                    break;
                case "pick":
                    var row = argument.Split(' ', 2);
                    var list = Find(row[0]) as ListView;
                    var items = list?.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    var wanted = row.Length > 1 ? row[1] : "";
                    var item = int.TryParse(wanted, out var number) && number >= 1 && number <= items.Count
                        ? items[number - 1]
                        : items.FirstOrDefault(i => Values(list, i).Contains(wanted));
                    if (item != null)
                        list.SelectedItem = item;
                    else
                        Console.WriteLine("No row " + wanted + " in a list named " + row[0] + ".");
                    break;
                case "answer":
                    if (!Answer(argument))
                        Console.WriteLine("Nothing to answer with " + argument + ".");
                    break;
                case "back":
                    if (!Top.SendBackButtonPressed())
                    {
                        if (Top == app.MainPage)
                            return false;
                        app.MainPage.Navigation.PopModalAsync();
                    }
                    break;
                default:
                    Console.WriteLine("Unknown command " + parts[0] + ".");
                    break;
            }
            loop.Settle();
            loop.Pass(1000);
            return true;
        }

        bool Answer(string text)
        {
            if (dialogs.Count == 0)
                return false;
            switch (dialogs.Peek())
            {
                case AlertArguments alert when text == alert.Accept || text == alert.Cancel:
                    dialogs.Dequeue();
                    alert.SetResult(text == alert.Accept);
                    return true;
                case ActionSheetArguments sheet when text == sheet.Cancel || text == sheet.Destruction || sheet.Buttons.Contains(text):
                    dialogs.Dequeue();
                    sheet.SetResult(text);
                    return true;
            }
            return false;
        }

        void Show()
        {
            loop.Settle();
            Console.WriteLine("[" + Top.GetType().Name + "]");
            foreach (var view in Views(Top))
            {
                var name = string.IsNullOrEmpty(view.StyleId) ? "" : " " + view.StyleId;
                switch (view)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        Console.WriteLine("  label" + name + ": " + label.Text);
                        break;
                    case Entry entry when entry.IsPassword:
                        Console.WriteLine("  entry" + name + ": " + new string('*', entry.Text?.Length ?? 0));
                        break;
                    case InputView input:
                        Console.WriteLine("  " + (input is Editor ? "editor" : "entry") + name + ": " + input.Text + (input.IsEnabled ? "" : " (disabled)"));
                        break;
                    case Button button:
                        Console.WriteLine("  button" + name + ": " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
                        break;
                    case Image image:
                        Console.WriteLine("  image" + name + ": " + (image.Source as FileImageSource)?.File);
                        break;
                    case WebView web:
                        Console.WriteLine("  web view: " + (web.Source as UrlWebViewSource)?.Url);
                        break;
                    case ListView list:
                        Console.WriteLine("  list" + name + ":");
                        var number = 0;
                        foreach (var item in list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                            Console.WriteLine("    " + ++number + ". " + string.Join(" | ", Values(list, item)));
                        break;
                }
            }
            if (dialogs.Count > 0)
            {
                if (dialogs.Peek() is AlertArguments alert)
                    Console.WriteLine("ALERT " + alert.Title + ": " + alert.Message + " [" + string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
                else if (dialogs.Peek() is ActionSheetArguments sheet)
                    Console.WriteLine("ACTION SHEET " + sheet.Title + ": " + string.Join(" | ", sheet.Buttons) + " [" + sheet.Cancel + "]");
            }
        }

        /// <summary>The values a list row shows: the texts of its item template's labels.</summary>
        static List<string> Values(ListView list, object item)
        {
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return cell is ViewCell viewCell ? Views(viewCell.View).OfType<Label>().Select(l => l.Text).ToList() : new List<string>();
        }

        View Find(string name) => Views(Top).FirstOrDefault(v => v.StyleId == name);

        /// <summary>The visible views under an element, in order.</summary>
        static IEnumerable<View> Views(Element element)
        {
            var children = element switch
            {
                ContentPage page => new[] { page.Content },
                ContentView content => new[] { content.Content },
                ScrollView scroll => new[] { scroll.Content },
                Layout<View> layout => layout.Children.ToArray(),
                _ => Array.Empty<View>()
            };
            foreach (var child in children.Where(c => c != null && c.IsVisible))
            {
                yield return child;
                foreach (var inner in Views(child))
                    yield return inner;
            }
        }
    }
}
