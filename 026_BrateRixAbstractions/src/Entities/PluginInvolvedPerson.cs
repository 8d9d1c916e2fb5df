/*
 * Pairs a credit role with a name. The two-argument constructor sets both; the empty one leaves
 * both null.
 */
namespace BrateRix.Abstractions.Entities
{
    public class PluginInvolvedPerson
    {
        public PluginInvolvedPerson()
        {

        }

        public PluginInvolvedPerson(string roleArg, string nameArg)
        {
            this.Role = roleArg;
            this.Name = nameArg;
        }
        public string Role { get; set; }
        public string Name { get; set; }
    }
}
