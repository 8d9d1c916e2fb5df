/*
 * Lists labels through a bound filter or returns one label by id. Both actions call the label
 * service synchronously and turn any exception into a logged, bare 500.
 */
using System;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Streamer.Api.Controllers.Api.v2.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Services;

namespace Streamer.Api.Controllers.Api.v2
{
    public class LabelsController : ApiV2ControllerBase
    {
        private readonly ILabelService _labelService;
        private readonly IImLog _logger;

        public LabelsController(ILabelService labelService, IPremiumVersionValidator premiumVersionValidator, IImLog logger)
        {
            _labelService = labelService;
            _logger = logger;
        }

        /// <summary>
        /// The two Get overloads are told apart by their route templates: the empty template binds
        /// the filter, while a following segment is taken as the id.
        /// </summary>
        [Route("")]
        public IActionResult Get(LabelFilter labelFilter)
        {
            try
            {
                var labelsViewModel = _labelService.GetAll(labelFilter);

                return Ok(labelsViewModel);
            }
            catch (Exception ex)
            {
                _logger.Error("Could not load labels.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }

        [Route("{id}")]
        public IActionResult Get(int id)
        {
            try
            {
                var label = _labelService.GetById(id);

                return Ok(label);
            }
            catch (Exception ex)
            {
                // The id goes into the log text so the failing lookup can be identified.
                _logger.Error($"Could not load with id {id}.", ex);

                return StatusCode(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
