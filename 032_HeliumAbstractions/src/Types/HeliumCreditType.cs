namespace Helium.Abstractions.Types;

/// <summary>
/// The type of crediting for group data.
/// </summary>
public enum HeliumCreditType
{
    /// <summary>
    /// Involved people, such as producers.
    /// </summary>
    InvolvedPeople = 1,
    
    /// <summary>
    /// Musicians.
    /// </summary>
    Musician = 2,
}
