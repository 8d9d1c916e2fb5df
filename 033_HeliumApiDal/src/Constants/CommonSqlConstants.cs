/*
 * Holds two shared SQL fragments: a parenthesized list of digits, and one of digits and lowercase
 * letters.
 */
namespace Helium.Api.Dal.Constants
{
    public static class CommonSqlConstants
    {
        public const string SQL_ONLY_NUMBERS = "(0,1,2,3,4,5,6,7,8,9) ";
        public const string SQL_NON_ALPHA = "(0,1,2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z)";
    }
}
