// Stand-in for the loyalty backend: the state it holds in memory (loaded from seed.json) and the work done on it.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;

namespace CaltaNia.Backend;

/// <summary>An error answered as {"error_code", "error_message"} with the given HTTP status.</summary>
public sealed class BackendException(int status, int code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public int Code { get; } = code;
}

public sealed class Settings
{
    public string HmacSecret { get; set; } = "";
    public int AccessTokenMinutes { get; set; } = 60;
    public int RefreshTokenDays { get; set; } = 30;
}

public sealed class Loyalty
{
    public decimal GoldThreshold { get; set; }
    public decimal PlatinumThreshold { get; set; }
    public string SilverAccrualPercent { get; set; } = "";
    public string GoldAccrualPercent { get; set; } = "";
    public string PlatinumAccrualPercent { get; set; } = "";
}

public sealed class Card
{
    public string CardNumber { get; set; } = "";
    public string CardStatusCode { get; set; } = "Активна";
    public string? TatReasonBlock { get; set; }
}

public sealed class Transaction
{
    public string TransactionId { get; set; } = "";
    public DateTime Date { get; set; }
    public string? ParentOrderNum { get; set; }
    public string? GasStationCode { get; set; }
    public string? GasStationName { get; set; }
    public string ProductName { get; set; } = "";
    public string? ProductCategory { get; set; }
    public decimal? OrderQuantity { get; set; }
    public decimal? Total { get; set; }
    public decimal? AccruedPoints { get; set; }
    public decimal? RedeemedPoints { get; set; }
    public string? RateFlag { get; set; }
}

/// <summary>A season ticket the client bought.</summary>
public sealed class ClientTicket
{
    public string ProductCode { get; set; } = "";
    public DateTime PurchaseDt { get; set; }
    public DateTime ExpireDt { get; set; }
    public int AvailableQuantity { get; set; }
}

public sealed class Client
{
    public string Id { get; set; } = "";
    public string? Phone { get; set; }
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string MiddleName { get; set; } = "";
    public string? Email { get; set; }
    public string? BirthDate { get; set; }
    public string? Mf { get; set; }
    public string? StreetAddress { get; set; }
    public string? MailingFlag { get; set; }
    public string? SmsFlag { get; set; }
    public string? PushFlag { get; set; }
    public string Status { get; set; } = "Активный";
    public decimal Balance { get; set; }
    public decimal QualPoints { get; set; }
    public string? PushDeviceId { get; set; }
    public string? DeviceOS { get; set; }
    public List<Card> Cards { get; set; } = [];
    public List<Transaction> Transactions { get; set; } = [];
    public List<ClientTicket> Tickets { get; set; } = [];
    /// <summary>Stamps collected per stamp-card discount id.</summary>
    public Dictionary<string, int> Stamps { get; set; } = [];
}

public sealed class Session
{
    public string UserId { get; set; } = "";
    public string AccessToken { get; set; } = "";
    public string RefreshToken { get; set; } = "";
    public DateTime AccessExpires { get; set; }
    public DateTime RefreshExpires { get; set; }
    public bool Revoked { get; set; }
}

public sealed class Station
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Address { get; set; } = "";
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public List<string> Products { get; set; } = [];
}

public sealed class Product
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
}

public sealed class Slide
{
    public int Sequence { get; set; }
    public string Title { get; set; } = "";
    public string Description { get; set; } = "";
    public string ImgBase64 { get; set; } = "";
}

public sealed class Discount
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? GiftInfo { get; set; }
    public decimal? Percent { get; set; }
    public int ProdNum { get; set; }
    public string? ImgUrl { get; set; }
    public string? ImgBase64 { get; set; }
    public string? GiftImgUrl { get; set; }
    public string Color { get; set; } = "";
    public string? UserMessage { get; set; }
}

public sealed class Promotion
{
    public string ImgLink { get; set; } = "";
    public string PromotionLink { get; set; } = "";
    public string? PartnerCategory { get; set; }
}

/// <summary>A season ticket on sale (the catalogue).</summary>
public sealed class Ticket
{
    public string ProductCode { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public string? DescriptionShort { get; set; }
    public string? SubHead { get; set; }
    public DateTime EndDt { get; set; }
    public string Status { get; set; } = "Активный";
    public decimal Price { get; set; }
    public string? ImgUrl { get; set; }
    public string? ImgBase64 { get; set; }
    public string? Color { get; set; }
    public int ProductAmount { get; set; }
    public int ValidDays { get; set; }
    public List<string> Products { get; set; } = [];
    public List<string> GasStations { get; set; } = [];
}

public sealed class AttachedFile
{
    public string AttachmentId { get; set; } = "";
    public string Attachment { get; set; } = "";
    public string? AttachmentExt { get; set; }
    public string? AttachmentName { get; set; }
}

public sealed class ServiceRequest
{
    public string ServiceRequestId { get; set; } = "";
    public string ClientId { get; set; } = "";
    public string SrNumber { get; set; } = "";
    public string? Store { get; set; }
    public string? GasStationId { get; set; }
    public string Status { get; set; } = "Открыто";
    public string Type { get; set; } = "";
    public string Description { get; set; } = "";
    public DateTime OpeningDate { get; set; }
    public string Result { get; set; } = "";
    public List<AttachedFile> Attachments { get; set; } = [];
}

/// <summary>A card payment opened with the bank (Sber/Order).</summary>
public sealed class CardOrder
{
    public string OrderId { get; set; } = "";
    public string ClientId { get; set; } = "";
    public List<(string ProductCode, int Quantity)> Items { get; set; } = [];
    public decimal Amount { get; set; }
    public decimal Points { get; set; }
    public DateTime Created { get; set; }
    public bool Paid { get; set; }
}

public sealed class DeviceInfo
{
    public string ClientId { get; set; } = "";
    public DateTime Received { get; set; }
    public Dictionary<string, string?> Fields { get; set; } = [];
}

public sealed class BackendState
{
    public const string ProductCharity = "Перевод бонусов";

    readonly object sync = new();
    int nextId = 1;

    public Settings Settings { get; }
    public Loyalty Loyalty { get; }
    public List<Client> Clients { get; }
    /// <summary>The charity fund that owns the charity card; it has no phone and cannot sign in.</summary>
    public Client Fund { get; }
    public List<Station> Stations { get; }
    public List<Product> Products { get; }
    public List<Slide> Slides { get; }
    public List<Discount> Discounts { get; }
    public List<Promotion> Promotions { get; }
    public List<Ticket> Tickets { get; }
    public List<string> RequestTypes { get; }
    public List<ServiceRequest> ServiceRequests { get; }
    /// <summary>The last one-time code issued per phone (login or registration).</summary>
    public Dictionary<string, string> Codes { get; } = [];
    public List<Session> Sessions { get; } = [];
    public List<CardOrder> Orders { get; } = [];
    public List<DeviceInfo> DeviceInfos { get; } = [];

    public BackendState() : this(Path.Combine(AppContext.BaseDirectory, "seed.json")) { }

    public BackendState(string seedPath)
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
        })!;
        Settings = seed.Settings;
        Loyalty = seed.Loyalty;
        Stations = seed.Stations;
        Products = seed.Products;
        Slides = seed.Slides;
        Discounts = seed.Discounts;
        Promotions = seed.Promotions;
        RequestTypes = seed.RequestTypes;
        Tickets = seed.Tickets.Select(t => t.ToTicket()).ToList();
        Fund = seed.Fund.ToClient(this);
        Clients = seed.Clients.Select(c => c.ToClient(this)).ToList();
        ServiceRequests = seed.ServiceRequests.Select(r => r.ToServiceRequest(this)).ToList();
    }

    static DateTime Now
    {
        get
        {
            var now = DateTime.Now;
            return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
        }
    }

    internal static DateTime DaysAgo(int days, string? time) =>
        DateTime.Today.AddDays(-days).Add(time is null ? TimeSpan.Zero : TimeSpan.Parse(time, CultureInfo.InvariantCulture));

    string NewId(string prefix) => $"{prefix}{nextId++:D6}";

    static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

    static string NewCode(int digits) =>
        RandomNumberGenerator.GetInt32(0, (int)Math.Pow(10, digits)).ToString("D" + digits, CultureInfo.InvariantCulture);

    public Station? FindStation(string? id) => Stations.FirstOrDefault(s => s.Id == id);

    Client? FindByPhone(string? phone) => Clients.FirstOrDefault(c => phone != null && c.Phone == phone);

    Client? FindCardOwner(string? cardNum) =>
        Clients.Append(Fund).FirstOrDefault(c => c.Cards.Any(k => k.CardNumber == cardNum));

    Card OwnCard(Client client, string? cardNum) =>
        client.Cards.FirstOrDefault(k => k.CardNumber == cardNum)
        ?? throw new BackendException(404, 10, "Карта клиента не найдена");

    // --- tokens -----------------------------------------------------------------------------

    /// <summary>POST token without a password: a code for the phone, printed in place of the SMS or call.</summary>
    public void IssueLoginCode(string phone, bool byCall)
    {
        lock (sync)
        {
            if (FindByPhone(phone) is null)
                throw new BackendException(400, 3, "Клиент с таким номером телефона не найден");
            var code = NewCode(byCall ? 4 : 6);
            Codes[phone] = code;
            Console.WriteLine(byCall
                ? $"[call] {phone}: the last four digits of the calling number are {code}"
                : $"[sms] {phone}: one-time code {code}");
        }
    }

    /// <summary>POST token with the code: a new session for the client.</summary>
    public Session Login(string phone, string code)
    {
        lock (sync)
        {
            var client = FindByPhone(phone)
                ?? throw new BackendException(400, 3, "Клиент с таким номером телефона не найден");
            if (!Codes.TryGetValue(phone, out var issued) || issued != code)
                throw new BackendException(400, 4, "Неверный код подтверждения");
            Codes.Remove(phone);
            return NewSession(client.Id);
        }
    }

    Session NewSession(string userId)
    {
        var session = new Session
        {
            UserId = userId,
            AccessToken = NewToken(),
            RefreshToken = NewToken(),
            AccessExpires = DateTime.Now.AddMinutes(Settings.AccessTokenMinutes),
            RefreshExpires = Now.AddDays(Settings.RefreshTokenDays),
        };
        Sessions.Add(session);
        return session;
    }

    public Session Refresh(string? accessToken, string? refreshToken)
    {
        lock (sync)
        {
            var old = Sessions.FirstOrDefault(s => !s.Revoked && s.RefreshToken == refreshToken && s.AccessToken == accessToken && s.RefreshExpires > DateTime.Now)
                ?? throw new BackendException(401, 6, "Сессия не найдена или истекла");
            old.Revoked = true;
            return NewSession(old.UserId);
        }
    }

    public void Revoke(string? refreshToken)
    {
        lock (sync)
        {
            var session = Sessions.FirstOrDefault(s => !s.Revoked && s.RefreshToken == refreshToken)
                ?? throw new BackendException(400, 6, "Сессия не найдена или истекла");
            session.Revoked = true;
        }
    }

    public Client? ClientByAccessToken(string? accessToken)
    {
        lock (sync)
        {
            var session = Sessions.FirstOrDefault(s => !s.Revoked && s.AccessToken == accessToken && s.AccessExpires > DateTime.Now);
            return session is null ? null : Clients.FirstOrDefault(c => c.Id == session.UserId);
        }
    }

    // --- registration -----------------------------------------------------------------------

    /// <summary>PhoneValidation: sends a code to a new phone, or checks the code given.</summary>
    public void ValidatePhone(string? phone, string? code)
    {
        lock (sync)
        {
            if (string.IsNullOrWhiteSpace(phone))
                throw new BackendException(400, 7, "Не указан номер телефона");
            if (FindByPhone(phone) is not null)
                throw new BackendException(400, 8, "Клиент с таким номером телефона уже зарегистрирован");
            if (string.IsNullOrWhiteSpace(code))
            {
                Codes[phone] = NewCode(6);
                Console.WriteLine($"[sms] {phone}: registration code {Codes[phone]}");
            }
            else if (!Codes.TryGetValue(phone, out var issued) || issued != code)
                throw new BackendException(400, 4, "Неверный код подтверждения");
        }
    }

    /// <summary>CreateClientInfo (fields by name in any case): a new client with a new card and no bonuses, signed in.</summary>
    public Session Register(Dictionary<string, string?> fields)
    {
        lock (sync)
        {
            var phone = fields.GetValueOrDefault("Phone");
            if (string.IsNullOrWhiteSpace(phone))
                throw new BackendException(400, 7, "Не указан номер телефона");
            if (FindByPhone(phone) is not null)
                throw new BackendException(400, 8, "Клиент с таким номером телефона уже зарегистрирован");
            if (!Codes.TryGetValue(phone, out var issued) || issued != fields.GetValueOrDefault("ValidationCode"))
                throw new BackendException(400, 4, "Неверный код подтверждения");
            Codes.Remove(phone);

            var id = (Clients.Select(c => long.TryParse(c.Id, out var n) ? n : 0).DefaultIfEmpty(100000).Max() + 1)
                .ToString(CultureInfo.InvariantCulture);
            var client = new Client
            {
                Id = id,
                Phone = phone,
                Cards = [new Card { CardNumber = "7000000000" + id.PadLeft(7, '0') }],
            };
            ApplyProfile(client, fields);
            Clients.Add(client);
            return NewSession(client.Id);
        }
    }

    // --- client -----------------------------------------------------------------------------

    static readonly string[] ProfileFields =
        ["FirstName", "LastName", "MiddleName", "Email", "BirthDate", "Mf", "StreetAddress", "MailingFlag", "SmsFlag", "PushFlag", "PushDeviceId", "DeviceOS"];

    /// <summary>updateclientinfo: keeps the known profile fields given (names in any case), ignores the rest.</summary>
    public void UpdateProfile(Client client, Dictionary<string, string?> fields)
    {
        lock (sync)
            ApplyProfile(client, fields);
    }

    static void ApplyProfile(Client client, Dictionary<string, string?> fields)
    {
        foreach (var (key, value) in fields)
        {
            var name = ProfileFields.FirstOrDefault(f => string.Equals(f, key, StringComparison.OrdinalIgnoreCase));
            if (name is null || value is null)
                continue;
            switch (name)
            {
                case "FirstName": client.FirstName = value; break;
                case "LastName": client.LastName = value; break;
                case "MiddleName": client.MiddleName = value; break;
                case "Email": client.Email = value; break;
                case "BirthDate": client.BirthDate = value; break;
                case "Mf": client.Mf = value; break;
                case "StreetAddress": client.StreetAddress = value; break;
                case "MailingFlag": client.MailingFlag = value; break;
                case "SmsFlag": client.SmsFlag = value; break;
                case "PushFlag": client.PushFlag = value; break;
                // The app sends "Delete" on sign-out to drop its push id.
                case "PushDeviceId": client.PushDeviceId = value == "Delete" ? null : value; break;
                case "DeviceOS": client.DeviceOS = value; break;
            }
        }
    }

    public string Tier(Client client) =>
        client.QualPoints >= Loyalty.PlatinumThreshold ? "Платиновый"
        : client.QualPoints >= Loyalty.GoldThreshold ? "Золотой"
        : "Серебряный";

    public List<Transaction> TransactionsBetween(Client client, DateTime from, DateTime to)
    {
        lock (sync)
            return client.Transactions.Where(t => t.Date >= from.Date && t.Date < to.Date.AddDays(1))
                .OrderByDescending(t => t.Date).ToList();
    }

    public string CardForQr(Client client, string? cardNum)
    {
        lock (sync)
            return OwnCard(client, cardNum).CardNumber;
    }

    public void BlockUnblockCard(Client client, string? cardNum, string? operation)
    {
        lock (sync)
        {
            var card = OwnCard(client, cardNum);
            card.TatReasonBlock = operation?.ToLowerInvariant() switch
            {
                "block" => "Просьба клиента",
                "unblock" => "",
                _ => throw new BackendException(400, 11, "Неизвестная операция с картой"),
            };
        }
    }

    /// <summary>pointtransfer: bonuses from the client's balance to the owner of the card (the charity fund).</summary>
    public void TransferPoints(Client client, string? cardNum, string? points)
    {
        lock (sync)
        {
            if (!TryParseAmount(points, out var amount) || amount <= 0)
                throw new BackendException(400, 12, "Некорректное количество бонусов");
            var recipient = FindCardOwner(cardNum)
                ?? throw new BackendException(404, 10, "Карта получателя не найдена");
            if (client.Balance < amount)
                throw new BackendException(400, 13, "Недостаточно бонусов для перевода");

            client.Balance -= amount;
            recipient.Balance += amount;
            var parent = NewId("TR");
            client.Transactions.Add(new Transaction
            {
                TransactionId = NewId("T"), Date = Now, ParentOrderNum = parent, ProductName = ProductCharity,
                GasStationName = RecipientName(recipient), RedeemedPoints = amount,
            });
            recipient.Transactions.Add(new Transaction
            {
                TransactionId = NewId("T"), Date = Now, ParentOrderNum = parent, ProductName = ProductCharity,
                GasStationName = RecipientName(recipient), AccruedPoints = amount,
            });
        }
    }

    static string RecipientName(Client c) => string.Join(" ", new[] { c.FirstName, c.LastName }.Where(s => s != ""));

    static bool TryParseAmount(string? text, out decimal amount) =>
        decimal.TryParse(text?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);

    public void SaveDeviceInfo(Client client, Dictionary<string, string?> fields)
    {
        lock (sync)
            DeviceInfos.Add(new DeviceInfo { ClientId = client.Id, Received = Now, Fields = fields });
    }

    // --- season tickets and orders ----------------------------------------------------------

    Ticket TicketToBuy(Client client, string? productCode)
    {
        var ticket = Tickets.FirstOrDefault(t => t.ProductCode == productCode)
            ?? throw new BackendException(404, 14, "Абонемент не найден");
        if (client.Tickets.Any(t => t.ProductCode == productCode))
            throw new BackendException(400, 15, "Абонемент уже приобретен");
        return ticket;
    }

    void GiveTicket(Client client, Ticket ticket, decimal points, decimal money)
    {
        client.Tickets.Add(new ClientTicket
        {
            ProductCode = ticket.ProductCode,
            PurchaseDt = Now,
            ExpireDt = Now.AddDays(ticket.ValidDays),
            AvailableQuantity = ticket.ProductAmount,
        });
        client.Balance -= points;
        client.Transactions.Add(new Transaction
        {
            TransactionId = NewId("T"), Date = Now, ProductName = ticket.Name, ProductCategory = "Абонемент",
            OrderQuantity = 1, Total = money > 0 ? money : null, RedeemedPoints = points > 0 ? points : null,
        });
    }

    /// <summary>api/Order: the ticket bought with bonuses at its price.</summary>
    public void BuyTicketWithBonuses(Client client, string? cardNum, string? productCode)
    {
        lock (sync)
        {
            OwnCard(client, cardNum);
            var ticket = TicketToBuy(client, productCode);
            if (client.Balance < ticket.Price)
                throw new BackendException(400, 13, "Недостаточно бонусов для покупки");
            GiveTicket(client, ticket, ticket.Price, 0);
        }
    }

    /// <summary>Sber/Order: a card payment for the tickets, less the bonuses the client spends.</summary>
    public CardOrder OpenCardOrder(Client client, List<(string ProductCode, int Quantity)> items, decimal points)
    {
        lock (sync)
        {
            if (items.Count == 0 || items.Any(i => i.Quantity <= 0))
                throw new BackendException(400, 16, "Заказ пуст");
            var total = items.Sum(i => TicketToBuy(client, i.ProductCode).Price * i.Quantity);
            if (points < 0 || points > total)
                throw new BackendException(400, 12, "Некорректное количество бонусов");
            if (points > client.Balance)
                throw new BackendException(400, 13, "Недостаточно бонусов для покупки");
            var order = new CardOrder
            {
                OrderId = Guid.NewGuid().ToString(),
                ClientId = client.Id,
                Items = items,
                Amount = total - points,
                Points = points,
                Created = Now,
            };
            Orders.Add(order);
            return order;
        }
    }

    public CardOrder FindOrder(Client client, string? orderId)
    {
        lock (sync)
            return Orders.FirstOrDefault(o => o.OrderId == orderId && o.ClientId == client.Id)
                ?? throw new BackendException(404, 17, "Заказ не найден");
    }

    public CardOrder? FindOrder(string orderId)
    {
        lock (sync)
            return Orders.FirstOrDefault(o => o.OrderId == orderId);
    }

    /// <summary>
    /// The bank's word that the order is paid: only a test calls this (no route does). The client
    /// gets the tickets and the bonuses spent are taken off.
    /// </summary>
    public void MarkOrderPaid(string orderId)
    {
        lock (sync)
        {
            var order = Orders.FirstOrDefault(o => o.OrderId == orderId)
                ?? throw new BackendException(404, 17, "Заказ не найден");
            if (order.Paid)
                return;
            order.Paid = true;
            var client = Clients.First(c => c.Id == order.ClientId);
            var first = true;
            foreach (var (code, quantity) in order.Items)
            {
                var ticket = Tickets.First(t => t.ProductCode == code);
                GiveTicket(client, ticket, first ? order.Points : 0, first ? order.Amount : 0);
                first = false;
            }
        }
    }

    // --- service requests -------------------------------------------------------------------

    public ServiceRequest CreateServiceRequest(Client client, string? type, string? store, string? gasStationId,
        string? description, List<AttachedFile> attachments)
    {
        lock (sync)
        {
            if (string.IsNullOrWhiteSpace(type) || string.IsNullOrWhiteSpace(description))
                throw new BackendException(400, 18, "Не заполнены тип или текст обращения");
            var id = NewId("SR");
            foreach (var a in attachments)
                a.AttachmentId = NewId("AT");
            var request = new ServiceRequest
            {
                ServiceRequestId = id,
                ClientId = client.Id,
                SrNumber = id.Replace("SR", "1-"),
                Store = store,
                GasStationId = gasStationId,
                Type = type,
                Description = description,
                OpeningDate = Now,
                Attachments = attachments,
            };
            ServiceRequests.Add(request);
            return request;
        }
    }

    public List<ServiceRequest> ServiceRequestsBetween(Client client, DateTime from, DateTime to)
    {
        lock (sync)
            return ServiceRequests.Where(r => r.ClientId == client.Id && r.OpeningDate >= from.Date && r.OpeningDate < to.Date.AddDays(1))
                .OrderByDescending(r => r.OpeningDate).ToList();
    }

    public ServiceRequest FindServiceRequest(Client client, string? id)
    {
        lock (sync)
            return ServiceRequests.FirstOrDefault(r => r.ClientId == client.Id && r.ServiceRequestId == id)
                ?? throw new BackendException(404, 19, "Обращение не найдено");
    }

    // --- seed -------------------------------------------------------------------------------

    sealed class Seed
    {
        public Settings Settings { get; set; } = new();
        public Loyalty Loyalty { get; set; } = new();
        public SeedClient Fund { get; set; } = new();
        public List<SeedClient> Clients { get; set; } = [];
        public List<Station> Stations { get; set; } = [];
        public List<Product> Products { get; set; } = [];
        public List<Slide> Slides { get; set; } = [];
        public List<Discount> Discounts { get; set; } = [];
        public List<Promotion> Promotions { get; set; } = [];
        public List<SeedTicket> Tickets { get; set; } = [];
        public List<string> RequestTypes { get; set; } = [];
        public List<SeedServiceRequest> ServiceRequests { get; set; } = [];
    }

    sealed class SeedClient
    {
        public string Id { get; set; } = "";
        public string? Phone { get; set; }
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string? Email { get; set; }
        public string? BirthDate { get; set; }
        public string? Mf { get; set; }
        public string? StreetAddress { get; set; }
        public string? MailingFlag { get; set; }
        public string? SmsFlag { get; set; }
        public string? PushFlag { get; set; }
        public string Status { get; set; } = "Активный";
        public decimal Balance { get; set; }
        public decimal QualPoints { get; set; }
        public List<Card> Cards { get; set; } = [];
        public Dictionary<string, int> Stamps { get; set; } = [];
        public List<SeedClientTicket> Tickets { get; set; } = [];
        public List<SeedTransaction> Transactions { get; set; } = [];

        public Client ToClient(BackendState state) => new()
        {
            Id = Id, Phone = Phone, FirstName = FirstName, LastName = LastName, MiddleName = MiddleName,
            Email = Email, BirthDate = BirthDate, Mf = Mf, StreetAddress = StreetAddress,
            MailingFlag = MailingFlag, SmsFlag = SmsFlag, PushFlag = PushFlag, Status = Status,
            Balance = Balance, QualPoints = QualPoints, Cards = Cards, Stamps = Stamps,
            Tickets = Tickets.Select(t => new ClientTicket
            {
                ProductCode = t.ProductCode,
                PurchaseDt = DaysAgo(t.PurchasedDaysAgo, "10:00"),
                ExpireDt = DateTime.Today.AddDays(t.ExpiresInDays).AddHours(23).AddMinutes(59),
                AvailableQuantity = t.AvailableQuantity,
            }).ToList(),
            Transactions = Transactions.Select(t =>
            {
                var station = state.FindStation(t.Station);
                return new Transaction
                {
                    TransactionId = t.TransactionId, Date = DaysAgo(t.DaysAgo, t.Time), ParentOrderNum = t.ParentOrderNum,
                    GasStationCode = station?.Id, GasStationName = station?.Name ?? t.GasStationName,
                    ProductName = t.ProductName, ProductCategory = t.ProductCategory, OrderQuantity = t.OrderQuantity,
                    Total = t.Total, AccruedPoints = t.AccruedPoints, RedeemedPoints = t.RedeemedPoints, RateFlag = t.RateFlag,
                };
            }).ToList(),
        };
    }

    sealed class SeedClientTicket
    {
        public string ProductCode { get; set; } = "";
        public int PurchasedDaysAgo { get; set; }
        public int ExpiresInDays { get; set; }
        public int AvailableQuantity { get; set; }
    }

    sealed class SeedTransaction
    {
        public string TransactionId { get; set; } = "";
        public int DaysAgo { get; set; }
        public string? Time { get; set; }
        public string? ParentOrderNum { get; set; }
        public string? Station { get; set; }
        public string? GasStationName { get; set; }
        public string ProductName { get; set; } = "";
        public string? ProductCategory { get; set; }
        public decimal? OrderQuantity { get; set; }
        public decimal? Total { get; set; }
        public decimal? AccruedPoints { get; set; }
        public decimal? RedeemedPoints { get; set; }
        public string? RateFlag { get; set; }
    }

    sealed class SeedTicket
    {
        public string ProductCode { get; set; } = "";
        public string Name { get; set; } = "";
        public string? Description { get; set; }
        public string? DescriptionShort { get; set; }
        public string? SubHead { get; set; }
        public int EndsInDays { get; set; }
        public string Status { get; set; } = "Активный";
        public decimal Price { get; set; }
        public string? ImgUrl { get; set; }
        public string? ImgBase64 { get; set; }
        public string? Color { get; set; }
        public int ProductAmount { get; set; }
        public int ValidDays { get; set; }
        public List<string> Products { get; set; } = [];
        public List<string> GasStations { get; set; } = [];

        public Ticket ToTicket() => new()
        {
            ProductCode = ProductCode, Name = Name, Description = Description, DescriptionShort = DescriptionShort,
            SubHead = SubHead, EndDt = DateTime.Today.AddDays(EndsInDays).AddHours(23).AddMinutes(59), Status = Status,
            Price = Price, ImgUrl = ImgUrl, ImgBase64 = ImgBase64, Color = Color, ProductAmount = ProductAmount,
            ValidDays = ValidDays, Products = Products, GasStations = GasStations,
        };
    }

    sealed class SeedServiceRequest
    {
        public string ServiceRequestId { get; set; } = "";
        public string ClientId { get; set; } = "";
        public string SrNumber { get; set; } = "";
        public string? Station { get; set; }
        public string Status { get; set; } = "Открыто";
        public string Type { get; set; } = "";
        public string Description { get; set; } = "";
        public int DaysAgo { get; set; }
        public string? Time { get; set; }
        public string Result { get; set; } = "";
        public List<AttachedFile> Attachments { get; set; } = [];

        public ServiceRequest ToServiceRequest(BackendState state) => new()
        {
            ServiceRequestId = ServiceRequestId, ClientId = ClientId, SrNumber = SrNumber,
            Store = state.FindStation(Station)?.Name, GasStationId = Station, Status = Status, Type = Type,
            Description = Description, OpeningDate = DaysAgo(DaysAgo, Time), Result = Result, Attachments = Attachments,
        };
    }
}
