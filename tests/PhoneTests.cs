/*
 * Runs the whole app on the console phone. Each test builds its picture files with SkiaSharp and
 * feeds commands and gallery paths through Run. It then checks both the printed output and the
 * live page, which it reaches through Application.Current. The pictures are drawn so that the skin
 * detector's confidence is known in advance, which lets the tests predict pairing and slot order.
 */
using System;
using System.IO;
using System.Linq;
using CalraNex;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts the app on the phone stand-in and types its commands, as a user does. One
    /// class, since Forms and the console are shared.
    /// </summary>
    public class PhoneTests
    {
        // A face's skin fills a 60x60 square with a background stripe of the given width down its
        // middle, so its confidence is 1 - stripe / 60: Me 0.8, Far 1.0 (0.2 off), Near 0.7 (0.1 off).
        static readonly string Me = Picture(400, 700, 12), Far = Picture(100, 100, 0),
            Near = Picture(100, 100, 18), Sky = Picture(100, 100, -1);

        /// <summary>
        /// xUnit creates a new class instance for each test, so every test shares into its own
        /// empty temporary folder, where the share sheet's first free name is share1.png.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// The skin square spans 20 to 80 on both axes, so the detector's bounding box is 60x60
        /// whatever the stripe. For Me, 48 skin columns by 60 rows give 2880 skin pixels; 2880
        /// times 100 is 288000, just above the 280000 pixels of 400x700, so the 1% floor passes.
        /// </summary>
        static string Picture(int width, int height, int stripe)
        {
            using var bitmap = new SKBitmap(width, height);
            using var canvas = new SKCanvas(bitmap);
            canvas.Clear(new SKColor(40, 80, 200));
            // A negative stripe draws no face at all, which is Sky. A zero-width stripe covers
            // nothing and leaves the full square, which is Far.
            if (stripe >= 0)
            {
                canvas.DrawRect(20, 20, 60, 60, new SKPaint { Color = new SKColor(220, 170, 140) });
                // Centred on x = 50: a 12-pixel stripe covers 44 to 56.
                canvas.DrawRect(50 - stripe / 2, 20, stripe, 60, new SKPaint { Color = new SKColor(40, 80, 200) });
            }
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "picture.png");
            using (var file = File.Create(path))
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            return path;
        }

        /// <summary>
        /// The input ends with a newline and then runs out, so Main handles every line before
        /// ReadLine gives null and Main returns. The gallery reads its path from these same lines,
        /// so a path must follow each command that opens it.
        /// </summary>
        static string Run(string folder, params string[] lines)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
            Phone.Program.Main(new[] { folder });
            return output.ToString();
        }

        /// <summary>
        /// Reads the page of the App that the latest Run built, because constructing a Forms
        /// Application makes it Application.Current.
        /// </summary>
        static T Find<T>(string name) => Application.Current.MainPage.FindByName<T>(name);

        /// <summary>
        /// Expects a StreamImageSource; the cast throws for any other source.
        /// </summary>
        static SKBitmap Shown(string image)
        {
            return SKBitmap.Decode(((StreamImageSource)Find<Image>(image).Source).Stream(default).Result);
        }

        [Fact]
        public void StartPutsPage1WithTheBannerOnTop()
        {
            // With no lines, Main reads null at once, so only Start runs.
            Run(folder);

            Assert.IsType<Page1>(Application.Current.MainPage);
            Assert.IsType<MyBanner>(Find<StackLayout>("painelCabecalho").Children[0]);
        }

        [Fact]
        public void PhotoBoxesTheFaceAndKeepsACopyShrunkByAWholeFactor()
        {
            var output = Run(folder, "Photo", Me);

            Assert.Contains("\"Load photo\": Large photos may take seconds to load.", output);
            using var boxed = Shown("PhotoCanvas");
            Assert.Equal((400, 700), (boxed.Width, boxed.Height));
            // x = 20 is the left edge of the skin square, where the detector's bounding box
            // begins.
            var edge = boxed.GetPixel(20, 50);
            Assert.True(edge.Green > edge.Red && edge.Green > edge.Blue, $"no box at the face's edge: {edge}");
            using var copy = Shown("PhotoCanvasCopia");
            Assert.Equal((200, 350), (copy.Width, copy.Height));
        }

        [Fact]
        public void PhotoWithNoFaceOrNoPictureStoresNothing()
        {
            var notes = Path.Combine(folder, "notes.png");
            File.WriteAllText(notes, "not a picture");

            // The text file does not decode and Sky has no skin, so neither stores a photo, and
            // Add still asks for one.
            var output = Run(folder, "Photo", notes, "Photo", Sky, "Add");

            Assert.Null(Find<Image>("PhotoCanvasCopia").Source);
            Assert.Contains("First add your photo", output);
        }

        [Fact]
        public void AddNeedsTheOwnPhotoThenFillsSlotsInOrderUpToFive()
        {
            var output = Run(folder, "Add", "Photo", Me, "Add", Far, "Add", Near, "Add", Far, "Add", Far,
                "Add", Far, "Add");

            Assert.Contains("alert \"\": First add your photo", output);
            Assert.Contains("PhotoCanvasCopia1 picture, PhotoCanvasCopia2 empty", output);
            Assert.Contains("PhotoCanvasCopia2 picture, PhotoCanvasCopia3 empty", output);
            Assert.All(Enumerable.Range(1, 5), n => Assert.NotNull(Find<Image>("PhotoCanvasCopia" + n).Source));
            Assert.Contains("All love candidates added", output);
            // Six prompts: one for Photo and one for each of the five Adds that take a path. The
            // first Add, with no photo, and the last, with all slots full, read no path.
            Assert.Equal(6, output.Split("gallery:").Length - 1);
        }

        [Fact]
        public void OkPairsTheClosestScoredCandidateAndTheLowerSlotOnATie()
        {
            // Slot 1 equals the user (difference 0, never chosen); slots 3 and 4 tie as closest.
            Run(folder, "Photo", Me, "Add", Me, "Add", Far, "Add", Near, "Add", Near, "Ok");

            // Assert.Same checks that the pair shows the very ImageSource objects of the user's
            // copy and of slot 3.
            Assert.Same(Find<Image>("PhotoCanvasCopia").Source, Find<Image>("canvasPar1").Source);
            Assert.Same(Find<Image>("PhotoCanvasCopia3").Source, Find<Image>("canvasPar2").Source);
            Assert.False(Find<StackLayout>("painelPretedentes").IsVisible);
            Assert.False(Find<Image>("PhotoCanvas").IsVisible);
        }

        [Fact]
        public void OkWithNoScoredCandidateLeavesTheScreen()
        {
            Run(folder, "Photo", Me, "Ok");

            Assert.Null(Find<Image>("canvasPar2").Source);
            Assert.True(Find<Image>("PhotoCanvas").IsVisible);
        }

        [Fact]
        public void PostSharesAPngOfTheScreen()
        {
            var output = Run(folder, "Photo", Me, "Add", Near, "Ok", "Post");

            // The user's copy, then the pair side by side: 200x350 over 200x350 and 100x100.
            var shared = Path.Combine(folder, "share1.png");
            Assert.Contains("shared " + shared, output);
            using var screen = SKBitmap.Decode(shared);
            // The renderer takes the widest row, max(200, 200 + 100) = 300, and stacks the row
            // heights, 350 + max(350, 100) = 700.
            Assert.Equal((300, 700), (screen.Width, screen.Height));
        }

        [Fact]
        public void PostWithNoAppToTakeItSaysSo()
        {
            // The folder does not exist, so the share sheet's file write throws, as Android does
            // when no app takes the picture.
            var output = Run(Path.Combine(folder, "missing"), "Post");

            Assert.Contains("There is no App to Send", output);
        }

        [Fact]
        public void TappingAFilledCandidatePicksItAgainAndAnEmptyOneRestoresTheView()
        {
            // After Ok, tapping the filled slot 1 opens the gallery and takes Me. After the second
            // Ok, slot 2 was never filled, so tapping it reads no path. The three prompts come
            // from Photo, Add and the tap on 1.
            var output = Run(folder, "Photo", Me, "Add", Far, "Ok", "1", Me, "Ok", "2");

            using var repicked = Shown("PhotoCanvasCopia1");
            // Slot 1 held Far, 100 wide; 200 is Me's halved copy, so the tap replaced it.
            Assert.Equal(200, repicked.Width);
            Assert.Equal(3, output.Split("gallery:").Length - 1);
            Assert.True(Find<StackLayout>("painelPretedentes").IsVisible);
            Assert.True(Find<Image>("PhotoCanvas").IsVisible);
        }

        [Fact]
        public void HelpOpensTheHelpPage()
        {
            // The console platform prints any address it is asked to open instead of opening it.
            Assert.Contains("open http://help.example/facelove", Run(folder, "help"));
        }
    }
}
