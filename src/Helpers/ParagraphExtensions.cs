using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using SixLabors.ImageSharp.PixelFormats;

namespace PogoLITE.Helpers
{
    /// <summary>
    /// MigraDocCore 1.3.67 has no Paragraph.AddImage(string): this one loads the file and adds it.
    /// </summary>
    static class ParagraphExtensions
    {
        public static Image AddImage(this Paragraph paragraph, string path)
        {
            // This sets a process-wide image loader, and it must be set before
            // ImageSource.FromFile, which reads the file through it.
            ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<Rgba32>();
            return paragraph.AddImage(ImageSource.FromFile(path));
        }
    }
}
