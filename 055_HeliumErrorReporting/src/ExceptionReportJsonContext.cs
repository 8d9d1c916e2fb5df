using System.Text.Json;
using System.Text.Json.Serialization;

namespace Helium.ErrorReporting;

/// <summary>
/// AOT-safe JSON serializer context covering the wire format. Source-generated via
/// <c>JsonSerializerContext</c> so NativeAOT and trimming work without reflection fallbacks.
/// </summary>
[JsonSourceGenerationOptions(
    JsonSerializerDefaults.Web,
    RespectNullableAnnotations = true,
    RespectRequiredConstructorParameters = true)]
[JsonSerializable(typeof(ExceptionReportPayload))]
public sealed partial class ExceptionReportJsonContext : JsonSerializerContext
{
}
