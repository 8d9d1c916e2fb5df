// Stand-in for Bass.Net's Un4seen.BassWasapi (the BASSWASAPI add-on). Callers import the namespace
// and call nothing in it.
namespace Un4seen.BassWasapi
{
    public static class BassWasapi
    {
    }
}
