/*
 * An empty class whose constructor does nothing.
 */
namespace FileStreaming
{
    public class FileStreamingModule
    {
        public FileStreamingModule()
        {
        }
    }
}
