// Stand-in for the loyalty backend: the HTTP routes the app calls, served on 127.0.0.1 only.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace CaltaNia.Backend;

public static class BackendServer
{
    /// <summary>
    /// Builds the server; args as for dotnet run, e.g. "--urls http://127.0.0.1:0" (port 0 = a free
    /// one, read back from app.Urls after StartAsync). Whatever host is given, it listens on 127.0.0.1.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var asked = builder.Configuration["urls"]?.Split(';')[0] ?? "http://127.0.0.1:5080";
        var port = new Uri(asked.Replace("://*", "://localhost").Replace("://+", "://localhost")).Port;
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.AddSingleton<BackendState>();
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All));

        var app = builder.Build();
        var state = app.Services.GetRequiredService<BackendState>();

        app.Use(async (ctx, next) =>
        {
            try
            {
                await next(ctx);
            }
            catch (BackendException e)
            {
                ctx.Response.StatusCode = e.Status;
                await ctx.Response.WriteAsJsonAsync(new { error_code = e.Code, error_message = e.Message });
            }
        });

        MapToken(app, state);
        MapAnonymous(app, state);
        MapPayment(app, state);

        var api = app.MapGroup("api").AddEndpointFilter(async (ctx, next) =>
        {
            var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
            var client = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? state.ClientByAccessToken(auth[7..].Trim()) : null;
            if (client is null)
                return Results.Unauthorized();
            ctx.HttpContext.Items["client"] = client;
            return await next(ctx);
        });
        MapClient(api, state);
        MapCatalogue(api, state);
        MapOrders(api, state);
        MapServiceRequests(api, state);
        return app;
    }

    // --- token ------------------------------------------------------------------------------

    static void MapToken(WebApplication app, BackendState state)
    {
        app.MapPost("token", async (HttpRequest req) =>
        {
            var form = await Form(req);
            CheckSignature(state, req, form);
            var phone = form.GetValueOrDefault("username") ?? "";
            var password = form.GetValueOrDefault("password");
            if (string.IsNullOrEmpty(password))
            {
                // LoginMethod { SMS = 0, Call = 1 } goes out as its number; its name is taken too.
                var method = form.GetValueOrDefault("login_method");
                state.IssueLoginCode(phone, method == "1" || string.Equals(method, "Call", StringComparison.OrdinalIgnoreCase));
                return Results.Ok();
            }
            return Results.Ok(TokenJson(state.Login(phone, password)));
        });

        app.MapPost("token/refresh", async (HttpRequest req) =>
        {
            var form = await Form(req);
            return Results.Ok(TokenJson(state.Refresh(form.GetValueOrDefault("token"), form.GetValueOrDefault("refreshToken"))));
        });

        app.MapDelete("token/revoke", async (HttpRequest req) =>
        {
            var form = await Form(req);
            state.Revoke(form.GetValueOrDefault("refreshToken"));
            return Results.Ok();
        });
    }

    static object TokenJson(Session s) => new
    {
        userId = s.UserId,
        accessToken = s.AccessToken,
        refreshToken = s.RefreshToken,
        refreshTokenExpires = s.RefreshExpires.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
    };

    // --- anonymous api calls ------------------------------------------------------------------

    static void MapAnonymous(WebApplication app, BackendState state)
    {
        app.MapGet("api/GetStartContent", () => state.Slides.OrderBy(s => s.Sequence).Select(s => new
        {
            sequence = s.Sequence,
            title = s.Title,
            description = s.Description,
            imgBase64 = s.ImgBase64,
        }));

        app.MapPost("api/PhoneValidation", async (HttpRequest req) =>
        {
            var fields = await Fields(req);
            CheckSignature(state, req, fields);
            var code = fields.GetValueOrDefault("validationCode");
            if (string.IsNullOrWhiteSpace(code))
                code = req.Headers["validationCode"].ToString();
            state.ValidatePhone(fields.GetValueOrDefault("phoneNumber"), code);
            return Results.Ok();
        });

        app.MapPost("api/CreateClientInfo", async (HttpRequest req) =>
        {
            var fields = await Fields(req);
            CheckSignature(state, req, fields);
            return Results.Ok(TokenJson(state.Register(fields)));
        });
    }

    // --- client -----------------------------------------------------------------------------

    static void MapClient(RouteGroupBuilder api, BackendState state)
    {
        api.MapGet("getclientinfo", (HttpContext ctx) => new[] { ClientJson(state, Me(ctx)) });

        api.MapPatch("updateclientinfo", async (HttpContext ctx) =>
        {
            state.UpdateProfile(Me(ctx), await Fields(ctx.Request));
            return Results.Ok();
        });

        api.MapGet("getclienttransactions", (HttpContext ctx) =>
        {
            var (from, to) = Period(ctx.Request.Headers["DateFrom"], ctx.Request.Headers["DateTo"]);
            return state.TransactionsBetween(Me(ctx), from, to).Select(t => new
            {
                transactionId = t.TransactionId,
                transactionDate = t.Date,
                gasStationCode = t.GasStationCode,
                gasStationName = t.GasStationName,
                rateFlag = t.RateFlag,
                parentOrderNum = t.ParentOrderNum,
                productName = t.ProductName,
                productCategory = t.ProductCategory,
                orderQuantity = Num(t.OrderQuantity),
                total = Num(t.Total),
                accruedPoints = Num(t.AccruedPoints),
                redeemedPoints = Num(t.RedeemedPoints),
            });
        });

        api.MapGet("GetLoyaltySettings", () => new
        {
            goldThreshold = state.Loyalty.GoldThreshold,
            platinumThreshold = state.Loyalty.PlatinumThreshold,
        });

        api.MapGet("GenerateQrCode", (HttpContext ctx) =>
        {
            var client = Me(ctx);
            var cardNum = ctx.Request.Headers["cardNum"].ToString();
            CheckSignature(state, ctx.Request, new Dictionary<string, string?> { ["cardNum"] = cardNum, ["operLogin"] = client.Id });
            return Results.Json(state.CardForQr(client, cardNum));
        });

        api.MapPut("blockunblockcard", async (HttpContext ctx) =>
        {
            var body = await Body<CardOperationBody>(ctx.Request);
            state.BlockUnblockCard(Me(ctx), body.CardNum, body.Operation);
            return Results.Ok();
        });

        api.MapPut("pointtransfer", async (HttpContext ctx) =>
        {
            var body = await Body<TransferBody>(ctx.Request);
            state.TransferPoints(Me(ctx), body.CardNum, body.Points);
            return Results.Ok();
        });

        api.MapPost("SaveDeviceInfoRequest", async (HttpContext ctx) =>
        {
            state.SaveDeviceInfo(Me(ctx), await Fields(ctx.Request));
            return Results.Ok();
        });
    }

    static object ClientJson(BackendState state, Client c) => new
    {
        firstName = c.FirstName,
        lastName = c.LastName,
        middleName = c.MiddleName,
        email = c.Email,
        phone = c.Phone,
        birthDate = c.BirthDate,
        mf = c.Mf,
        streetAddress = c.StreetAddress,
        mailingFlag = c.MailingFlag,
        smsFlag = c.SmsFlag,
        pushFlag = c.PushFlag,
        status = c.Status,
        tier = state.Tier(c),
        point1Value = Num(c.Balance),
        qualPeriodPoint2Qual = Num(c.QualPoints),
        silverAccrualPercent = state.Loyalty.SilverAccrualPercent,
        goldAccrualPercent = state.Loyalty.GoldAccrualPercent,
        platinumAccrualPercent = state.Loyalty.PlatinumAccrualPercent,
        cardNumber = c.Cards.FirstOrDefault()?.CardNumber,
        listOfLoyMembershipCard = c.Cards.Select(k => new
        {
            cardNumber = k.CardNumber,
            cardStatusCode = k.CardStatusCode,
            tatReasonBlock = k.TatReasonBlock,
        }),
    };

    // --- stations, slides, discounts, promotions, season tickets ----------------------------

    static void MapCatalogue(RouteGroupBuilder api, BackendState state)
    {
        api.MapGet("getgasstationlist", () => state.Stations.Select(s => new
        {
            gasStationId = s.Id,
            name = s.Name,
            address = s.Address,
            latitude = s.Latitude,
            longitude = s.Longitude,
        }));

        api.MapGet("getproductsatgasstation", () =>
            from s in state.Stations
            from id in s.Products
            join p in state.Products on id equals p.Id
            select new { gasStationId = s.Id, productName = p.Name, productCategory = p.Category });

        api.MapGet("getproductlist", () => state.Products.Select(p => new
        {
            productId = p.Id,
            productName = p.Name,
            productCategory = p.Category,
        }));

        api.MapGet("GetDiscount", (HttpContext ctx) => state.Discounts.Select(d => new
        {
            name = d.Name,
            description = d.Description,
            giftInfo = d.GiftInfo,
            percent = d.Percent,
            prodNum = d.ProdNum,
            score = Me(ctx).Stamps.GetValueOrDefault(d.Id),
            imgUrl = d.ImgUrl,
            imgBase64 = d.ImgBase64,
            giftImgUrl = d.GiftImgUrl,
            color = d.Color,
            userMessage = d.UserMessage,
        }));

        api.MapGet("getpromotionslist", () => state.Promotions.Select(p => new
        {
            imgLink = p.ImgLink,
            promotionLink = p.PromotionLink,
            partnerCategory = p.PartnerCategory,
        }));

        api.MapGet("GetSubscription", (HttpContext ctx) => state.Tickets.Select(t =>
        {
            var bought = Me(ctx).Tickets.FirstOrDefault(b => b.ProductCode == t.ProductCode);
            return new
            {
                productCode = t.ProductCode,
                name = t.Name,
                description = t.Description,
                descriptionShort = t.DescriptionShort,
                subHead = t.SubHead,
                endDt = t.EndDt,
                status = t.Status,
                price = t.Price,
                imgUrl = t.ImgUrl,
                imgBase64 = t.ImgBase64,
                color = t.Color,
                productAmount = t.ProductAmount,
                purchaseDt = bought?.PurchaseDt,
                expireDt = bought?.ExpireDt,
                availableQuantity = bought?.AvailableQuantity ?? 0,
                products = state.Products.Where(p => t.Products.Contains(p.Id)).Select(p => new { productName = p.Name }),
                gasStations = state.Stations.Where(s => t.GasStations.Contains(s.Id)).Select(s => new { name = s.Name, address = s.Address }),
            };
        }));
    }

    // --- orders and the bank's payment form ------------------------------------------------

    static void MapOrders(RouteGroupBuilder api, BackendState state)
    {
        api.MapPost("Order", async (HttpContext ctx) =>
        {
            var body = await Body<OrderPointsBody>(ctx.Request);
            state.BuyTicketWithBonuses(Me(ctx), body.CardNum, body.TatProductIntegrationId);
            return Results.Ok();
        });

        api.MapPost("Sber/Order", async (HttpContext ctx) =>
        {
            var body = await Body<CardOrderBody>(ctx.Request);
            var items = (body.OrderItems ?? []).Select(i => (i.ProductCode ?? "", i.QuantityRequested)).ToList();
            var order = state.OpenCardOrder(Me(ctx), items, body.OrderPoints);
            var req = ctx.Request;
            return Results.Ok(new { orderId = order.OrderId, formUrl = $"{req.Scheme}://{req.Host}/payment/{order.OrderId}" });
        });

        api.MapPost("Sber/OrderStatus", (HttpContext ctx) =>
        {
            var order = state.FindOrder(Me(ctx), ctx.Request.Headers["orderId"].ToString());
            var kopecks = (int)(order.Amount * 100);
            return Results.Ok(new
            {
                orderNumber = order.OrderId,
                orderStatus = order.Paid ? 2 : 0,
                amount = kopecks,
                currency = "643",
                paymentAmountInfo = new
                {
                    paymentState = order.Paid ? "DEPOSITED" : "CREATED",
                    approvedAmount = order.Paid ? kopecks : 0,
                    depositedAmount = order.Paid ? kopecks : 0,
                },
            });
        });
    }

    /// <summary>
    /// The bank's card form that formUrl points to. Neither button pays: the bank alone (a test's
    /// MarkOrderPaid) marks an order paid. The app watches for "champion" or "fail" in the address.
    /// </summary>
    static void MapPayment(WebApplication app, BackendState state)
    {
        app.MapGet("payment/{orderId}", (string orderId) =>
        {
            var order = state.FindOrder(orderId);
            if (order is null)
                return Results.NotFound();
            var amount = order.Amount.ToString("0.00", CultureInfo.InvariantCulture);
            return Results.Content($"""
                <!DOCTYPE html>
                <html lang="ru"><head><meta charset="utf-8"><meta name="viewport" content="width=device-width, initial-scale=1"><title>Оплата заказа</title></head>
                <body>
                <h1>Оплата заказа</h1>
                <p>Сумма к оплате: {amount} ₽</p>
                <form method="get" action="/payment/{order.OrderId}/champion">
                <p><input name="pan" inputmode="numeric" placeholder="Номер карты"></p>
                <p><button type="submit">Оплатить</button></p>
                </form>
                <p><a href="/payment/{order.OrderId}/fail">Отменить</a></p>
                </body></html>
                """, "text/html; charset=utf-8");
        });

        app.MapGet("payment/{orderId}/{step}", (string orderId, string step) =>
        {
            if (state.FindOrder(orderId) is null || step is not ("champion" or "fail"))
                return Results.NotFound();
            var text = step == "fail" ? "Оплата отменена" : "Платёж передан в банк";
            return Results.Content($"<!DOCTYPE html><html lang=\"ru\"><head><meta charset=\"utf-8\"><title>{text}</title></head><body><p>{text}</p></body></html>",
                "text/html; charset=utf-8");
        });
    }

    // --- service requests -------------------------------------------------------------------

    static void MapServiceRequests(RouteGroupBuilder api, BackendState state)
    {
        api.MapGet("getservicerequesttypes", () => state.RequestTypes.Select(n => new { name = n }));

        // The app sends the period as headers and again as a body on a GET, which some handlers
        // turn into a POST or drop: take either method, the headers first, else the body.
        api.MapMethods("getservicerequest", ["GET", "POST"], async (HttpContext ctx) =>
        {
            var req = ctx.Request;
            string? from = req.Headers["DateFrom"].ToString(), to = req.Headers["DateTo"].ToString();
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
            {
                var body = await Body<PeriodBody>(req);
                (from, to) = (body.DateFrom, body.DateTo);
            }
            var (dateFrom, dateTo) = Period(from, to);
            return state.ServiceRequestsBetween(Me(ctx), dateFrom, dateTo).Select(r => new
            {
                serviceRequestId = r.ServiceRequestId,
                srNumber = r.SrNumber,
                store = r.Store,
                status = r.Status,
                type = r.Type,
                description = r.Description,
                openingDate = r.OpeningDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture),
                result = r.Result,
                attachmentFlg = r.Attachments.Count > 0 ? "Y" : "N",
            });
        });

        api.MapPost("createservicerequest", async (HttpContext ctx) =>
        {
            var body = await Body<NewServiceRequestBody>(ctx.Request);
            var attachments = (body.ServiceRequestAttachment ?? []).Select(a => new AttachedFile
            {
                Attachment = a.ActivityFileBuffer ?? "",
                AttachmentExt = a.ActivityFileExt,
                AttachmentName = a.ActivityFileName,
            }).ToList();
            state.CreateServiceRequest(Me(ctx), body.Type, body.Store, body.Gasstationid, body.Description, attachments);
            return Results.Ok();
        });

        api.MapGet("getservicerequestfiles", (HttpContext ctx) =>
        {
            var request = state.FindServiceRequest(Me(ctx), ctx.Request.Headers["serviceRequestId"].ToString());
            return new
            {
                serviceRequestAttachmentOut = request.Attachments.Select(a => new
                {
                    attachmentId = a.AttachmentId,
                    attachment = a.Attachment,
                    attachmentExt = a.AttachmentExt,
                }),
            };
        });
    }

    // --- helpers ----------------------------------------------------------------------------

    static Client Me(HttpContext ctx) => (Client)ctx.Items["client"]!;

    static string? Num(decimal? value) => value?.ToString("0.##", CultureInfo.InvariantCulture);

    static (DateTime From, DateTime To) Period(string? from, string? to)
    {
        static DateTime? Parse(string? s) =>
            DateTime.TryParseExact(s, "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
        return Parse(from) is { } f && Parse(to) is { } t
            ? (f, t)
            : throw new BackendException(400, 20, "Некорректный период");
    }

    /// <summary>
    /// The app's dataSig: Base64 HMAC-SHA256 with the secret over "key=value" pairs (blank values
    /// dropped), sorted by key, keys in lower case, joined by "&amp;".
    /// </summary>
    static void CheckSignature(BackendState state, HttpRequest req, Dictionary<string, string?> pairs)
    {
        var message = string.Join("&", pairs
            .Where(p => !string.IsNullOrWhiteSpace(p.Value))
            .OrderBy(p => p.Key, StringComparer.InvariantCulture)
            .Select(p => $"{p.Key.ToLowerInvariant()}={p.Value}"));
        var expected = Convert.ToBase64String(HMACSHA256.HashData(
            Encoding.UTF8.GetBytes(state.Settings.HmacSecret), Encoding.UTF8.GetBytes(message)));
        if (req.Headers["dataSig"].ToString() != expected)
            throw new BackendException(400, 1, "Неверная подпись запроса");
    }

    static async Task<Dictionary<string, string?>> Form(HttpRequest req)
    {
        if (!req.HasFormContentType)
            throw new BackendException(400, 9, "Некорректный запрос");
        var form = await req.ReadFormAsync();
        return form.ToDictionary(f => f.Key, f => (string?)f.Value.ToString());
    }

    /// <summary>A JSON object's top-level values as text, by name in any case (nested objects and arrays left out).</summary>
    static async Task<Dictionary<string, string?>> Fields(HttpRequest req)
    {
        try
        {
            using var doc = await JsonDocument.ParseAsync(req.Body);
            return doc.RootElement.EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind switch
            {
                JsonValueKind.String => p.Value.GetString(),
                JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => p.Value.GetRawText(),
                _ => null,
            }, StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or ArgumentException)
        {
            throw new BackendException(400, 9, "Некорректный запрос");
        }
    }

    static async Task<T> Body<T>(HttpRequest req) where T : class
    {
        try
        {
            return await req.ReadFromJsonAsync<T>() ?? throw new JsonException();
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException)
        {
            throw new BackendException(400, 9, "Некорректный запрос");
        }
    }

    sealed record CardOperationBody(string? CardNum, string? Operation);
    sealed record TransferBody(string? CardNum, string? Points);
    sealed record OrderPointsBody(string? CardNum, string? TatProductIntegrationId, string? BaseItemPoints);
    sealed record CardOrderItem(int QuantityRequested, string? ProductCode, decimal BaseItemCost);
    sealed record CardOrderBody(List<CardOrderItem>? OrderItems, decimal OrderPoints);
    sealed record PeriodBody(string? DateFrom, string? DateTo);
    sealed record NewAttachmentBody(string? ActivityFileBuffer, string? ActivityFileExt, string? ActivityFileName);
    sealed record NewServiceRequestBody(string? Type, string? Store, string? Gasstationid, string? Description,
        List<NewAttachmentBody>? ServiceRequestAttachment);
}
