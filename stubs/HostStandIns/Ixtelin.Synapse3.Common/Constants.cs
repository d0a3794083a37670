// Stand-in for the host program's module codes; each is also the resource key of the module's name.
namespace Ixtelin.Synapse3.Common
{
    public static class Constants
    {
        public const string IXTELIN_CHROMA_MODULE = "CHROMASTUDIO";
        public const string IXTELIN_CHROMABROADCASTER_MODULE = "CHROMABROADCAST";
    }
}
