/*
 * Reads record labels through three endpoints: a filtered list bound into LabelFilter, a single
 * label by id, and the labels under one starting letter. Each action passes its input straight to
 * the label service and returns the result as JSON. Any exception is logged and becomes a bare
 * 500.
 */
using System;
using Streamer.Api.Controllers.Api.v4.Base;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Abstractions.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Streamer.Api.Controllers.Api.v4
{
    public class LabelsController : ApiV4ControllerBase
    {
        private readonly ILabelService _labelService;
        private readonly IImLog _logger;

        public LabelsController(ILabelService labelService, IPremiumVersionValidator premiumVersionValidator, IImLog logger, IStreamerConfiguration config) : base(config)
        {
            _labelService = labelService;
            _logger = logger;
            Category = "Labels";
        }
        
        /// <summary>
        /// The two Get overloads are told apart by route: the empty route binds LabelFilter from
        /// the request, while {id} binds the integer.
        /// </summary>
        [Route("")]
        public IActionResult Get(LabelFilter labelFilter)
        {
            try
            {
                AddToLog("Get");
                
                var viewModel = _labelService.GetAll(labelFilter);
                return Ok(viewModel);
            }
            catch (Exception e)
            {
                _logger.Error("Could not load labels.", e);
                return StatusCode(500);    
            }
        }
        
        [Route("{id}")]
        public IActionResult Get(int id)
        {
            try
            {
                AddToLog($"Get: {id}");
                
                var viewModel = _labelService.GetById(id);
                return Ok(viewModel);
            }
            catch (Exception e)
            {
                _logger.Error($"Could not load with id {id}.", e);
                return StatusCode(500);    
            }
        }

        /// <summary>
        /// This absolute route sits under /labels/letters/{letter}, beside the plain letter list
        /// that LetterController serves at /api/v4/labels/letters.
        /// </summary>
        [Route("/api/v4/labels/letters/{letter}")]
        public IActionResult GetByLetter(string letter)
        {
            try
            {
                AddToLog("GetByLetter: " + letter);
                
                // The letter string is passed on unchanged, with no validation or case change
                // here.
                var viewModel = _labelService.GetByLetter(letter);
                return Ok(viewModel);
            }
            catch (Exception e)    
            {
                _logger.Error("Could not load labels.", e);
                return StatusCode(500);
            }
        }
    }
}
