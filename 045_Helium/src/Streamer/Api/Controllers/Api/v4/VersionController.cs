/*
 * Reports the running API's version and product kind, and answers an anonymous handshake.
 * VersionObject and Handshake are the response shapes. The static authKeys list is also read by
 * UsersController when checking remote-token requests, and Handshake hands back its first entry,
 * so both controllers depend on its contents and order. Get reads the file version from the
 * version helper, builds major.minor.build text, labels the product Remote or Streamer from
 * ApiGlobals.ProductScope, and traces the premium license state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models;
using Helium.Api.Utils;
using ImLicenseManager;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Api.Controllers.Api.v4
{
    /// <summary>
    /// The response body of Get. ValueString joins the three numbers with dots, for example 2, 5
    /// and 13 give 2.5.13.
    /// </summary>
    public class VersionObject
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public string ValueString { get; set; }
        public string Product { get; set; }
    }

    /// <summary>
    /// The response body of the handshake: a result code plus one key from authKeys.
    /// </summary>
    public class Handshake
    {
        public HandshakeResultCodes Result { get; set; }
        public string AuthKey { get; set; }
    }

    public class VersionController : Base.ApiV4ControllerBase
    {
        /// <summary>
        /// Also read by UsersController.ValidKey, which compares entries ignoring case.
        /// </summary>
        public static readonly List<string> authKeys = new List<string>
        {
            "{AUTH-KEY-PLACEHOLDER-01}",
            "{AUTH-KEY-PLACEHOLDER-02}",
            "{AUTH-KEY-PLACEHOLDER-03}",
            "{AUTH-KEY-PLACEHOLDER-04}",
            "{AUTH-KEY-PLACEHOLDER-05}",
            "{AUTH-KEY-PLACEHOLDER-06}",
            "{AUTH-KEY-PLACEHOLDER-07}",
            "{AUTH-KEY-PLACEHOLDER-08}",
            "{AUTH-KEY-PLACEHOLDER-09}",
            "{AUTH-KEY-PLACEHOLDER-10}",
            "{AUTH-KEY-PLACEHOLDER-11}",
            "{AUTH-KEY-PLACEHOLDER-12}",
            "{AUTH-KEY-PLACEHOLDER-13}",
            "{AUTH-KEY-PLACEHOLDER-14}",
            "{AUTH-KEY-PLACEHOLDER-15}",
            "{AUTH-KEY-PLACEHOLDER-16}"
        };

        private readonly IPremiumVersionValidator _premiumVersionValidator;
        private readonly IStreamerVersionHelper _versionHelper;
        private readonly IImLog _logger;

        public VersionController(IPremiumVersionValidator premiumVersionValidator, IStreamerVersionHelper versionHelper, IImLog logger, IStreamerConfiguration config)
            : base(config)
        {
            _premiumVersionValidator = premiumVersionValidator;
            _versionHelper = versionHelper;
            _logger = logger;
            Category = "Version";
        }

        /// <summary>
        /// An absolute route outside the controller prefix. It always reports
        /// HandshakeResultCodes.Ok.
        /// </summary>
        [Route("/api/v4/handshake")]
        [AllowAnonymous]
        public async Task<IActionResult> Handshake()
        {
            AddToLog("Handshake");
            var h = new Handshake
            {
                Result = HandshakeResultCodes.Ok,
                AuthKey = authKeys.First()
            };

            return Ok(h);
        }

        #region GET

        [Route("")]
        [AllowAnonymous]
        public IActionResult Get()
        {
            try
            {
                AddToLog("Get");
                var version = _versionHelper.Version;
                // Built from the file version parts. Product is "Remote" only when ProductScope is
                // Remote and "Streamer" for every other scope.
                var v = new VersionObject
                {
                    Major = version.FileMajorPart,
                    Minor = version.FileMinorPart,
                    Build = version.FileBuildPart,
                    ValueString = $"{version.FileMajorPart}.{version.FileMinorPart}.{version.FileBuildPart}",
                    Product = ApiGlobals.ProductScope == ProductScope.Remote ? "Remote" : "Streamer"
                };

                var licenseManager = new ImLicenseManager.ImLicenseManager(LicenseEngine.PRODUCT_HELIUM_15);
                // The license state only feeds the trace line. The returned VersionObject does not
                // carry it.
                var isPremium = licenseManager.IsLicensed;
                if (isPremium)
                {
                    licenseManager.Certificate = new ImLicenseManager.ImLicenseManager(LicenseEngine.PRODUCT_HELIUM_15).Certificate;
                }
                AddToLog($"IsPremium: {isPremium}");

                return Ok(v);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the license manager, is logged and answered with
                // a bare 500.
                _logger.Error("Error while getting version.", ex);
                return StatusCode(500);
            }

        }

        #endregion
    }
}
