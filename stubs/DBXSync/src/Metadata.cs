// Stands in for the DBXSync Dropbox package: what a finished transfer reports of its file.
namespace DBXSync
{
    public class Metadata
    {
    }
}
