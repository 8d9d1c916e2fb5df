/*
 * Declares a business class with a parameterless constructor and no other members.
 */
namespace Helium.Business
{
    public class DatabaseCoreBusiness
    {        
        public DatabaseCoreBusiness() { }
   }
}
