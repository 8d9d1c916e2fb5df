using System.Security.Claims;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Ai;
using Helium.Api.Common.Ai;
using Helium.Api.Common.Controllers.v2;
using Helium.Api.Common.Controllers.v5;
using Helium.Api.Common.Infrastructure;
using Helium.Api.Common.Models.Request;
using Helium.Api.Common.Models.Response;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Logic.Helpers;
using Helium.Api.Logic.Services;
using Helium.Dal.Core;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;
using Helium.Models;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Helium.ApiHost.Tests;

/// <summary>
/// A new SQLite library database made by the data layer's create code (default user "Default",
/// password "admin") and the user/auth services over it, as the API host composes them.
/// </summary>
public sealed class ApiLibrary : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "helium-apihost-" + Guid.NewGuid().ToString("N"));

    public UserService UserService { get; }

    public AuthService AuthService { get; }

    public ApiLibrary()
    {
        Directory.CreateDirectory(Folder);
        var connectionData = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = Path.Combine(Folder, "library.db") };
        var props = new SqliteProps();
        var databaseHelpers = new DatabaseHelpers(null);
        using (var repository = new CreateDatabaseRepository(
                   new CreateDatabaseHelper(databaseHelpers) { DatabaseType = DatabaseTypes.SQLite },
                   databaseHelpers, new NoLogging(), props, null, null))
        {
            repository.CreateDatabase(connectionData, true);
        }

        var userDataAccess = new UserDataAccess(new DataAccessBase(connectionData, props), new PasswordProvider());
        UserService = new UserService(userDataAccess);
        AuthService = new AuthService(UserService, userDataAccess, TokenAuthentication.Instance);
    }

    public void Dispose()
    {
        Connection.ClearConnectionPool();
        Directory.Delete(Folder, true);
    }

    private sealed class NoLogging : IExtendedLogging
    {
        public string ActiveSql { get; set; }
        public string ActiveUrl { get; set; }
    }

    private sealed class SqliteProps : IConnectionProps
    {
        public bool UseLicense => false;
        public bool ValidateConnections { get; set; }
        public bool CompressMySqlData { get; set; }
        public bool LocalFailover { get; set; }
        public int PingInterval { get; set; }
        public bool MySqlDisablePooling { get; set; }
        public bool SQLiteDisablePooling { get; set; } = true;
        public int SQLiteMaxPools { get; set; }
        public int MySqlMaxPools { get; set; }
        public int SQLiteTimeout { get; set; } = 30;
        public int MySqlTimeout { get; set; } = 30;
        public bool IsCreate { get; set; }
        public bool PostgreDisablePooling { get; set; }
        public int PostgreMaxPools { get; set; }
        public int PostgreTimeout { get; set; }
    }
}

/// <summary>
/// Jobs at the controllers of the current API host: log in, handshake, AI status and the premium
/// refusals of the licence stand-in (which always refuses).
/// </summary>
public class ControllerTests : IClassFixture<ApiLibrary>
{
    private readonly ApiLibrary _library;

    public ControllerTests(ApiLibrary library) => _library = library;

    private static readonly IImLog Log = new Helium.Api.Common.LogServiceDummy();

    private static PremiumVersionValidator Premium() => new(new ImLicenseManager.ImLicenseManager(12));

    /// <summary>The AI controller for the logged-in default user (id from the token's claim).</summary>
    private AiController AiController()
    {
        var user = _library.UserService.GetAll().Users.Single(u => u.Username == "Default");
        var http = new DefaultHttpContext
        {
            User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, user.Id.ToString())], "Bearer"))
        };
        var heliumUser = new Helium.Api.Common.Models.HeliumUser(new HttpContextAccessor { HttpContext = http }, _library.UserService);
        var aiFolder = Path.Combine(_library.Folder, "ai");
        var chatService = new AiChatService(
            new AiConversationRegistry(),
            new AiSettingsStore(aiFolder, new EphemeralDataProtectionProvider()),
            new AiChatSessionFactory(),
            new AiMcpEndpoint(null),
            Premium(),
            _library.UserService,
            null,
            new AiUsageTracker(Path.Combine(aiFolder, "ai-usage.json")),
            new AiAssistantPaths(Path.Combine(aiFolder, "cli")),
            new AiConversationHistory(Path.Combine(aiFolder, "Conversations")),
            null,
            Log);

        return new AiController(chatService, null, Premium(), heliumUser, Log)
        {
            ControllerContext = new ControllerContext { HttpContext = http }
        };
    }

    [Fact]
    public void Default_user_logs_in_and_a_wrong_password_answers_401()
    {
        var controller = new AuthController(_library.AuthService, Log);

        var ok = Assert.IsType<OkObjectResult>(controller.Login(new AuthRequest { Username = "Default", Password = "admin" }));
        Assert.False(string.IsNullOrEmpty(Assert.IsType<AuthResponse>(ok.Value).Token));

        var refused = Assert.IsType<ObjectResult>(controller.Login(new AuthRequest { Username = "Default", Password = "wrong" }));
        Assert.Equal(StatusCodes.Status401Unauthorized, refused.StatusCode);
    }

    [Fact]
    public void Handshake_gives_the_first_auth_key()
    {
        var ok = Assert.IsType<OkObjectResult>(new HandshakeController(Log).Handshake());

        var handshake = Assert.IsType<Handshake>(ok.Value);
        Assert.Equal(HandshakeResultCodes.Ok, handshake.Result);
        Assert.Equal(Helium.Api.Logic.Services.AuthService.AuthKeys[0], handshake.AuthKey);
    }

    [Fact]
    public async Task Ai_status_is_not_premium_and_a_chat_is_refused_with_402()
    {
        var controller = AiController();

        var status = Assert.IsType<AiStatusViewModel>(Assert.IsType<OkObjectResult>(controller.Status()).Value);
        Assert.False(status.IsReady);
        Assert.Equal(AiNotReadyReason.NotPremium, status.NotReadyReason);

        var chat = Assert.IsType<ObjectResult>(await controller.Chat(new AiChatRequest { Message = "hello" }));
        Assert.Equal(StatusCodes.Status402PaymentRequired, chat.StatusCode);
    }

    [Fact]
    public async Task Premium_routes_answer_402()
    {
        var ai = AiController();
        var results = new List<IActionResult>
        {
            new InitialKeysController(null, Premium(), Log).Get(),
            ai.ListHistory(),
            ai.GetHistory(Guid.NewGuid()),
            await ai.DeleteHistory(Guid.NewGuid()),
        };

        Assert.All(results, r => Assert.Equal(StatusCodes.Status402PaymentRequired, Assert.IsType<ObjectResult>(r).StatusCode));
    }
}
