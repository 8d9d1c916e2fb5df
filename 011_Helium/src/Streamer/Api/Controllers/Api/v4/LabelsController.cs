/*
 * Exposes label lookups: a filtered list, a single label by id, and the labels under a letter.
 * Each action passes its input straight to the label service and returns the result, or logs the
 * exception and returns 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v4.Base;
using Streamer.Models.Entities.Filters;
using Streamer.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v4
{
    public class LabelsController : ApiV4ControllerBase
    {
        #region Constructor

        public LabelsController(ILabelService labelService, IPremiumVersionValidator premiumVersionValidator, ILog logger)
        {
            _labelService = labelService;
            _logger = logger;
        }

        #endregion

        #region Fields

        private readonly ILabelService _labelService;
        private readonly ILog _logger;

        #endregion

        #region Methods

        /// <summary>
        /// The filter is populated by model binding from the request and handed to the service
        /// unchanged.
        /// </summary>
        [Route("")]
        public IActionResult Get(LabelFilter labelFilter)
        {
            try
            {
                var labelViewModel = _labelService.GetAll(labelFilter);
                return Ok(labelViewModel);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not load labels.", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The two Get overloads are told apart only by their route templates; this one requires an
        /// id segment that binds as an int.
        /// </summary>
        [Route("{id}")]
        public IActionResult Get(int id)
        {
            try
            {
                var labelViewModel = _labelService.Get(id);
                return Ok(labelViewModel);
            }
            catch (Exception exception)
            {
                _logger.Error($"Could not load with id {id}.", exception);
                return StatusCode(500);
            }
        }

        /// <summary>
        /// The leading slash makes this template absolute, so it ignores any controller-level
        /// prefix. It differs from the labels letters route in LetterController only by the
        /// trailing letter segment.
        /// </summary>
        [Route("/api/v4/labels/letters/{letter}")]
        public IActionResult GetByLetter(string letter)
        {
            try
            {
                var labels = _labelService.GetByLetter(letter);
                return Ok(labels);
            }
            catch (Exception exception)
            {
                _logger.Error("Could not load labels.", exception);
                return StatusCode(500);
            }
        }

        #endregion
    }
}
