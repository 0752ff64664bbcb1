// Stand-ins for the platform hooks that the app's Android side hands the page on a phone: the
// gallery, the share sheet and the screen's renderer.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using CalraNex;
using Xamarin.Forms;

namespace Phone
{
    /// <summary>
    /// The phone's gallery: the picked picture is the path typed on the next line.
    /// </summary>
    class Gallery : IPhoto
    {
        public event EventHandler<ImageSourceEventArgs> ImageSelected;

        public string ShouldTakePicture(string nomeArquivo) => throw new NotSupportedException("this phone has no camera");
        public bool FileExists(string arquivo) => File.Exists(arquivo);
        public string RetornaCaminhoArquivos() => Environment.CurrentDirectory;

        public void RetornaCaminhoPicker()
        {
            Console.WriteLine("gallery: type a picture's path (an empty line cancels)");
            var path = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path))
                return;
            // As the page expects, a file that does not decode is handed on with no bitmap.
            var bitmap = BitmapFactory.DecodeFile(path);
            ImageSelected?.Invoke(this, new ImageSourceEventArgs(ImageSource.FromFile(path), path, bitmap));
        }
    }

    /// <summary>
    /// The phone's share sheet: the picture becomes a new PNG file in the folder. With no such
    /// folder it throws, as Android does when no app takes the picture.
    /// </summary>
    class ShareSheet : IShare
    {
        private readonly string folder;

        public ShareSheet(string folder)
        {
            this.folder = folder;
        }

        public void VerificaPermissoes() { }

        public void Share(byte[] imagem)
        {
            string path;
            int n = 1;
            while (File.Exists(path = System.IO.Path.Combine(folder, $"share{n}.png")))
                n++;
            File.WriteAllBytes(path, imagem);
            Console.WriteLine($"shared {System.IO.Path.GetFullPath(path)}");
        }
    }

    /// <summary>
    /// The screen's renderer: the rows of pictures that Program.Rows finds, side by side within a
    /// row and one row under another, as one PNG.
    /// </summary>
    class ScreenRenderer : IScreenshotManager
    {
        public Task<byte[]> CaptureAsync()
        {
            var rows = Program.Rows(Application.Current.MainPage).Select(row => row.Select(Decode).ToList()).ToList();
            int width = rows.Select(row => row.Sum(b => b.Width)).DefaultIfEmpty(1).Max();
            int height = Math.Max(1, rows.Sum(row => row.Max(b => b.Height)));
            var screen = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            var canvas = new Canvas();
            canvas.SetBitmap(screen);
            int top = 0;
            foreach (var row in rows)
            {
                int left = 0;
                foreach (var picture in row)
                {
                    canvas.DrawBitmap(picture, left, top, new Paint());
                    left += picture.Width;
                }
                top += row.Max(b => b.Height);
            }
            var png = new MemoryStream();
            screen.CompressAsync(Bitmap.CompressFormat.Png, 100, png).Wait();
            return Task.FromResult(png.ToArray());
        }

        static Bitmap Decode(Image image)
        {
            return BitmapFactory.DecodeStream(((StreamImageSource)image.Source).Stream(CancellationToken.None).Result);
        }
    }
}
