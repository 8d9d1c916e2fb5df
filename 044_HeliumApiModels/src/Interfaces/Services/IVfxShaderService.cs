using System.Collections.Generic;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services
{
    /// <summary>
    /// Lists the custom visualisation shaders found in the shaders folder.
    /// </summary>
    public interface IVfxShaderService
    {
        List<VfxShaderDto> GetCustomShaders();
    }
}
