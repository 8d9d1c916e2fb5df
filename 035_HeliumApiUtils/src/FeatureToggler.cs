/*
 * An empty class with no state and only a parameterless constructor.
 */
namespace Helium.Api.Utils;

public class FeatureToggler {
  #region Public Constructors

  public FeatureToggler() {
  }

  #endregion
}
