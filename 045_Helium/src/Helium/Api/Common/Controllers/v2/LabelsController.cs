/*
 * Lists record labels through a filter, or fetches a single label by id, under api/v2/labels. Both
 * actions call the label service synchronously and return its result as Ok.
 */
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.Mvc;
using Helium.Api.Common.Controllers.v2.Base;

namespace Helium.Api.Common.Controllers.v2;

[Route("api/v2/labels")]
public class LabelsController : ApiV2ControllerBase
{
    private readonly ILabelService _labelService;

    public LabelsController(ILabelService labelService, IImLog logger) : base(logger)
    {
        _labelService = labelService;
    }

    [Route("")]
    public IActionResult Get(LabelFilter labelFilter)
    {
        return ExecuteAction(() =>
        {
            var result = _labelService.GetAll(labelFilter);

            return Ok(result);
        });
    }

    /// <summary>
    /// Shares the Get name with the listing action, and the {labelId} route segment is what tells
    /// the two apart.
    /// </summary>
    [Route("{labelId}")]
    public IActionResult Get(int labelId)
    {
        return ExecuteAction(() =>
        {
            var result = _labelService.GetById(labelId);

            return Ok(result);
        });
    }
}
