// Part of the stand-in for the biller's billing server: its data and the operations the app calls.
// Every answer is worked out from the request and the data; changes stay in memory.
using System.Globalization;
using System.Text.Json;

namespace BillingService
{
    public class Billing
    {
        readonly Data data;
        readonly Dictionary<string, (string Pin, string Mobile, string Email)> registrations = new();
        readonly Dictionary<string, string> resets = new();
        readonly List<Complaint> complaints = new();
        readonly List<(string UserID, string Module, string Text)> feedback = new();
        readonly object gate = new();

        public Billing(string json)
        {
            data = JsonSerializer.Deserialize<Data>(json);
        }

        /// <summary>The answer to one SOAP operation, or null when there is no such operation.</summary>
        public string Invoke(string operation, Dictionary<string, string> p)
        {
            string Arg(string name) => p.TryGetValue(name, out var value) ? value.Trim() : "";
            lock (gate)
            {
                switch (operation)
                {
                    case "SayHello": return "Hello " + Arg("userName");
                    case "Process": return Process(Arg("ProcessType"), Arg("UserID"), Arg("UserPass"), Arg("MobileNo"), Arg("EmailID"), Arg("OldUserPass"));
                    case "ProcessAccount": return ProcessAccount(Arg("ProcessType"), Arg("UserID"), Arg("AccountName"), Arg("AccountNumber"));
                    case "GetUserDetails": return JsonSerializer.Serialize(Details(Arg("ProcessType"), Arg("UserID"), Arg("BillingMonth"), Arg("AccountName"), Arg("AccountNumber")));
                    case "SendSMS": return SendSms(Arg("ProcessType"), Arg("UserID"), Arg("UserPass"), Arg("MobileNo"));
                    case "ProcessComplaint":
                        return data.ComplaintTypes.Any(t => t.Code == Arg("ComplaintCd"))
                            ? Register(Arg("ComplaintCd"), Arg("UserID"), Arg("AccountNumber"), Arg("MobileNo"), Arg("Complaint"))
                            : Message("F", "Unknown complaint type.");
                    case "ProcessComplaintWithTypes":
                        return data.SubTypes.Values.Any(list => list.Contains(Arg("ComplaintDesc")))
                            ? Register(Arg("ComplaintDesc"), Arg("UserID"), Arg("AccountNumber"), Arg("MobileNo"), Arg("Complaint"))
                            : Message("F", "Unknown complaint.");
                    case "ProcessFeedBack":
                        if (!data.Modules.Contains(Arg("ModuleName")))
                            return Message("F", "Unknown module.");
                        feedback.Add((Arg("UserID"), Arg("ModuleName"), Arg("FeedBack")));
                        return Message("S", "Thank you for your feedback.", feedback.Count.ToString());
                    case "FetchHolidayMsg":
                        var holiday = data.Holidays.FirstOrDefault(h => h.Date == DateTime.Now.ToString("yyyy-MM-dd"));
                        return holiday == null ? Message("F", "No holiday today.") : Message("S", "Holiday", holiday.Text);
                    case "GetAppVersion":
                        if (!data.Versions.TryGetValue(Arg("Platform"), out var current))
                            return Message("F", "Unknown platform " + Arg("Platform") + ".");
                        return current == Arg("Version")
                            ? Message("S", "App is up to date.", current)
                            : Message("F", "Version " + current + " of the app is available. Kindly update the app.", current);
                    default: return null;
                }
            }
        }

        static string Message(string flag, string description, string output = "", string output2 = "", string output3 = "")
        {
            return JsonSerializer.Serialize(new[] { new { MessageFlag = flag, MessageDes = description, MessageOutput = output, MessageOutput2 = output2, MessageOutput3 = output3 } });
        }

        static string NewPin() => Random.Shared.Next(1000, 10000).ToString();

        User FindUser(string userId) => data.Users.FirstOrDefault(u => string.Equals(u.UserID, userId, StringComparison.OrdinalIgnoreCase));

        Consumer FindConsumer(string number) => data.Consumers.FirstOrDefault(c => c.AccountNumber == number);

        string Process(string type, string userId, string password, string mobile, string email, string oldPassword)
        {
            var user = FindUser(userId);
            if (user == null && type != "AV" && type != "A")
                return Message("F", "User ID " + userId + " is not registered.");
            switch (type)
            {
                case "L":
                    return user.Password == password
                        ? Message("S", "Login Successful.", user.MustChange ? "1" : "0", user.MobileNo, user.EmailID)
                        : Message("F", "Invalid Password.");
                case "AV":
                    if (user != null)
                        return Message("F", "User ID " + userId + " is already taken.");
                    registrations[userId] = (NewPin(), mobile, email);
                    return Message("S", "mPIN generated.", registrations[userId].Pin);
                case "A":
                    if (user != null)
                        return Message("F", "User ID " + userId + " is already taken.");
                    if (!registrations.TryGetValue(userId, out var registration) || registration.Pin != password)
                        return Message("F", "Invalid mPIN.");
                    registrations.Remove(userId);
                    data.Users.Add(new User { UserID = userId, Password = password, MobileNo = registration.Mobile, EmailID = registration.Email, MustChange = true });
                    return Message("S", "Registered successfully. Kindly change your password.");
                case "FV":
                    if (user.MobileNo != mobile)
                        return Message("F", "Mobile Number is not registered for " + userId + ".");
                    resets[user.UserID] = NewPin();
                    return Message("S", "mPIN generated.", resets[user.UserID]);
                case "FP":
                    if (!resets.TryGetValue(user.UserID, out var pin) || pin != password)
                        return Message("F", "Invalid mPIN.");
                    resets.Remove(user.UserID);
                    user.Password = password;
                    user.MustChange = true;
                    return Message("S", "Password reset. Kindly change your password.");
                case "UP":
                    if (user.Password != oldPassword)
                        return Message("F", "Current Password is incorrect.");
                    user.Password = password;
                    user.MustChange = false;
                    return Message("S", "Password changed successfully.");
                case "UM":
                    user.MobileNo = mobile;
                    return Message("S", "Mobile Number updated successfully.");
                case "UE":
                    user.EmailID = email;
                    return Message("S", "Email ID updated successfully.");
            }
            return Message("F", "Unknown process type " + type + ".");
        }

        string ProcessAccount(string type, string userId, string name, string number)
        {
            var user = FindUser(userId);
            if (user == null)
                return Message("F", "User ID " + userId + " is not registered.");
            var link = user.Accounts.FirstOrDefault(a => a.AccountNumber == number);
            if (type == "A")
            {
                if (FindConsumer(number) == null)
                    return Message("F", "Consumer Number " + number + " does not exist.");
                if (link != null)
                    return Message("F", "Consumer Number " + number + " is already added.");
                user.Accounts.Add(new AccountLink { AccountName = name, AccountNumber = number });
                return Message("S", "Account " + number + " added successfully.");
            }
            if (type == "D")
            {
                if (link == null)
                    return Message("F", "Consumer Number " + number + " is not added.");
                user.Accounts.Remove(link);
                return Message("S", "Account " + number + " removed successfully.");
            }
            return Message("F", "Unknown process type " + type + ".");
        }

        IEnumerable<object> Details(string type, string userId, string billingMonth, string name, string number)
        {
            var user = FindUser(userId);
            // The consumer number of the user's account named `name`.
            var linked = user?.Accounts.FirstOrDefault(a => a.AccountName == name)?.AccountNumber;
            switch (type)
            {
                case "UA":
                    return user == null ? [] : user.Accounts.Select(a => new
                    {
                        a.AccountName, a.AccountNumber, CUSTNAME = FindConsumer(a.AccountNumber).Name, CUSTADDR = FindConsumer(a.AccountNumber).Address
                    });
                case "LN":
                    return data.Consumers.Where(c => c.MobileNo == name && !(user?.Accounts.Any(a => a.AccountNumber == c.AccountNumber) ?? false))
                        .Select(c => new { c.AccountNumber, CUSTNAME = c.Name, CUSTADDR = c.Address });
                case "BP": return Bills(linked).Take(1).Select(BillRow);
                case "QP": return Bills(number).Take(1).Select(BillRow);
                case "BD": return Bills(linked).Where(b => b.BillingMonth == billingMonth).Select(BillRow);
                case "BH": return Bills(linked).Select(BillRow);
                case "MN": return data.Bills.OrderByDescending(b => b.BillingMonth).Select(b => b.BillMonth).Distinct().Select(m => new { StartMonth = m });
                case "PH":
                    var owner = FindConsumer(linked);
                    return data.Payments.Where(p => p.AccountNumber == linked).Select(p => new
                    {
                        AccountNo = owner.AccountNumber, CustName = owner.Name, Cycle = owner.Cycle, Ward = owner.Ward,
                        BillMonth = BillOf(p)?.BillMonth ?? p.BillingMonth, BillAmount = BillOf(p)?.Amount.ToString(CultureInfo.InvariantCulture) ?? "",
                        BillAmountPaid = p.Amount.ToString(), p.OrderStatus, p.TrackingID, p.CreatedOn
                    });
                case "WD":
                    if (userId == "GUEST")
                        return [new { CUSTNAME = "", ACCNO = "", CYCLE = "", WARD = "", WARDNAME = "", wardaddress = "", WardLandLineNumber = "", WardCallCenterNumber = data.CallCentre, WardEmailID = "" }];
                    var consumer = FindConsumer(linked);
                    var ward = data.Wards.FirstOrDefault(w => w.Code == consumer?.Ward);
                    return ward == null ? [] : [new
                    {
                        CUSTNAME = consumer.Name, ACCNO = consumer.AccountNumber, CYCLE = consumer.Cycle, WARD = ward.Code, WARDNAME = ward.Name, wardaddress = ward.Address,
                        WardLandLineNumber = ward.LandLine, WardCallCenterNumber = ward.CallCentre, WardEmailID = ward.EmailID
                    }];
                case "RD": return data.ComplaintTypes.Select(t => new { ComplaintCd = t.Code, ComplaintDesp = t.Description });
                case "SD": return data.ComplaintTypes.Where(t => t.Guest).Select(t => new { GuestComplaintCd = t.Code, ComplaintDesp = t.Description });
                case "CM": return data.ComplaintTypes.Select(t => new { CName = t.Code + "-" + t.Description });
                case "SM": return data.SubTypes.GetValueOrDefault(name, []).Select(s => new { CName = s });
                case "FT": return data.Modules.Select(m => new { ModuleName = m });
                case "UL": return data.Links.Select(l => new { l.URL, l.URLDESP });
                case "RL": return data.NamedLinks.TryGetValue(name, out var url) ? [new { URL = url }] : [];
            }
            return [];
        }

        /// <summary>The consumer's bills, latest first.</summary>
        IEnumerable<Bill> Bills(string number) => data.Bills.Where(b => b.AccountNumber == number).OrderByDescending(b => b.BillingMonth);

        Bill BillOf(Payment payment) => Bills(payment.AccountNumber).FirstOrDefault(b => b.BillingMonth == payment.BillingMonth);

        object BillRow(Bill bill)
        {
            var consumer = FindConsumer(bill.AccountNumber);
            var payments = data.Payments.Where(p => p.AccountNumber == bill.AccountNumber && p.BillingMonth == bill.BillingMonth && p.OrderStatus == "Success").ToList();
            return new
            {
                CUSTNAME = consumer.Name, ACCNO = consumer.AccountNumber, CYCLE = consumer.Cycle, WARD = consumer.Ward, CONSUMPTION = bill.Consumption,
                BILLMONTH = bill.BillMonth, BILLINGMONTH = bill.BillingMonth, BILLDATE = bill.BillDate, PPIDATE = bill.PPIDate, DUEDATE = bill.DueDate,
                BILLAMOUNT = bill.Amount.ToString(CultureInfo.InvariantCulture), BILLAMOUNTAFTERDUE = bill.AmountAfterDue.ToString(CultureInfo.InvariantCulture),
                PAIDAMOUNT = payments.Sum(p => p.Amount).ToString(), LastPMTDate = payments.LastOrDefault()?.CreatedOn ?? ""
            };
        }

        string Register(string kind, string userId, string number, string mobile, string text)
        {
            var complaint = new Complaint((100001 + complaints.Count).ToString(), kind, userId, number, mobile, text);
            complaints.Add(complaint);
            return Message("S", "Complaint registered. Your Complaint Number is " + complaint.Number + ".", complaint.Number);
        }

        static string SendSms(string type, string userId, string text, string mobile)
        {
            var message = type switch
            {
                "A" => "Your mPIN to register " + userId + " is " + text + ".",
                "FP" => "Your mPIN to reset the password of " + userId + " is " + text + ".",
                "PC" => "Your complaint is registered. Complaint Number: " + text + ".",
                _ => null
            };
            if (message == null)
                return Message("F", "Unknown SMS type " + type + ".");
            Console.WriteLine("SMS to " + mobile + ": " + message);
            return Message("S", "SMS sent.");
        }
    }

    record Complaint(string Number, string Kind, string UserID, string AccountNumber, string MobileNo, string Text);

    public class Data
    {
        public Dictionary<string, string> Versions { get; set; }
        public List<User> Users { get; set; }
        public List<Consumer> Consumers { get; set; }
        public List<Bill> Bills { get; set; }
        public List<Payment> Payments { get; set; }
        public List<Ward> Wards { get; set; }
        public string CallCentre { get; set; }
        public List<ComplaintType> ComplaintTypes { get; set; }
        public Dictionary<string, List<string>> SubTypes { get; set; }
        public List<string> Modules { get; set; }
        public List<Link> Links { get; set; }
        public Dictionary<string, string> NamedLinks { get; set; }
        public List<Holiday> Holidays { get; set; }
    }

    public class User
    {
        public string UserID { get; set; }
        public string Password { get; set; }
        public string MobileNo { get; set; }
        public string EmailID { get; set; }
        public bool MustChange { get; set; }
        public List<AccountLink> Accounts { get; set; } = new();
    }

    public class AccountLink
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
    }

    public class Consumer
    {
        public string AccountNumber { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string MobileNo { get; set; }
        public string Cycle { get; set; }
        public string Ward { get; set; }
    }

    public class Bill
    {
        public string AccountNumber { get; set; }
        public string BillingMonth { get; set; }
        public string BillMonth { get; set; }
        public string BillDate { get; set; }
        public string PPIDate { get; set; }
        public string DueDate { get; set; }
        public string Consumption { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountAfterDue { get; set; }
    }

    public class Payment
    {
        public string AccountNumber { get; set; }
        public string BillingMonth { get; set; }
        public int Amount { get; set; }
        public string OrderStatus { get; set; }
        public string TrackingID { get; set; }
        public string CreatedOn { get; set; }
    }

    public class Ward
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string LandLine { get; set; }
        public string CallCentre { get; set; }
        public string EmailID { get; set; }
    }

    public class ComplaintType
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool Guest { get; set; }
    }

    public class Link
    {
        public string URL { get; set; }
        public string URLDESP { get; set; }
    }

    public class Holiday
    {
        public string Date { get; set; }
        public string Text { get; set; }
    }
}
