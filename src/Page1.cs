/*
 * Runs a face-matching screen with six slots: slot 0 holds the user's photo and slots 1 to 5 hold
 * candidate photos, each picked through the IPhoto service. Every handler sets idFoto before it
 * opens the picker. The picked photo comes back through ImageSelected and goes to detectFaces.
 * detectFaces boxes the first face it finds, shows the boxed photo, and stores a reduced copy and
 * a confidence score in slot idFoto. The OK button pairs the user's photo with the candidate whose
 * confidence is closest to the user's. Post shares a screenshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;

namespace CalraNex
{
    using Xamarin.Forms;

    public partial class Page1 : ContentPage
    {
        IPlatformPreferences prefs;

        private string enderecoAnuncio = "http://play.google.com/store/apps/dev?id=DEVELOPER_ID";
        private int contadorAnuncios = 0;
        private IPhoto servicoPhoto;

        /// <summary>
        /// The slot the next picker result fills: 0 for the user's photo, 1 to 5 for candidates;
        /// detectFaces reads it when the result arrives.
        /// </summary>
        private int idFoto = 0;
        /// <summary>
        /// Each flag turns true once its slot has received a photo with a detected face. Add uses
        /// the flags to find the lowest free candidate slot, and the tap handlers use them to allow
        /// replacing a filled slot.
        /// </summary>
        private bool idFoto0 = false;
        private bool idFoto1 = false;
        private bool idFoto2 = false;
        private bool idFoto3 = false;
        private bool idFoto4 = false;
        private bool idFoto5 = false;

        private string pathFile = "";

        /// <summary>
        /// The face confidence of the slot 0 photo; every candidate gap is measured against this
        /// value.
        /// </summary>
        double minhaConfianca;
        /// <summary>
        /// Index i holds candidate i's absolute confidence gap; index 0 is never written, and a
        /// value of 0 also marks a slot that is still empty.
        /// </summary>
        double[] listaDiferencaConfianca;

        MyBanner myBanner;

        /// <summary>
        /// Resolves the platform services, puts the banner first in the header, and wires taps on
        /// the five candidate thumbnails; slot 0's thumbnail gets no tap handler, so only the Load
        /// button replaces it.
        /// </summary>
        public Page1()
        {
            InitializeComponent();

            var tapHelp = new TapGestureRecognizer();
            tapHelp.Tapped += imageHelp_Tapped;
            imageHelp.GestureRecognizers.Add(tapHelp);

            prefs = DependencyService.Get<IPlatformPreferences>();

            myBanner = new MyBanner();
            painelCabecalho.Children.Insert(0, myBanner);

            servicoPhoto = DependencyService.Get<IPhoto>();
            // This subscription routes every picker result into detectFaces.
            servicoPhoto.ImageSelected += ServicoPhoto_ImageSelected;

            listaDiferencaConfianca = new double[6] { 0, 0, 0, 0, 0, 0 };

            var tapCopia1 = new TapGestureRecognizer();
            tapCopia1.Tapped += PhotoCanvasCopia1Tap_Tapped;
            PhotoCanvasCopia1.GestureRecognizers.Add(tapCopia1);

            var tapCopia2 = new TapGestureRecognizer();
            tapCopia2.Tapped += PhotoCanvasCopia2Tap_Tapped;
            PhotoCanvasCopia2.GestureRecognizers.Add(tapCopia2);

            var tapCopia3 = new TapGestureRecognizer();
            tapCopia3.Tapped += PhotoCanvasCopia3Tap_Tapped;
            PhotoCanvasCopia3.GestureRecognizers.Add(tapCopia3);

            var tapCopia4 = new TapGestureRecognizer();
            tapCopia4.Tapped += PhotoCanvasCopia4Tap_Tapped;
            PhotoCanvasCopia4.GestureRecognizers.Add(tapCopia4);

            var tapCopia5 = new TapGestureRecognizer();
            tapCopia5.Tapped += PhotoCanvasCopia5Tap_Tapped;
            PhotoCanvasCopia5.GestureRecognizers.Add(tapCopia5);

            
            // The permission check runs once, at page creation, before any Post share can happen.
            DependencyService.Get<IShare>().VerificaPermissoes();

        }

        /// <summary>
        /// Any exception from detection is swallowed, so a failed photo leaves the slot flags and
        /// images as they were before the failing step.
        /// </summary>
        async private void ServicoPhoto_ImageSelected(object sender, ImageSourceEventArgs e)
        {
    
            try
            {
                pathFile = e.Path;

                await this.detectFaces(e.Bitmap, e.ImageSource);
            }
            catch (Exception)
            {
                return;
            }

        }


        /// <summary>
        /// With no face found, nothing is shown or stored and the slot flag stays false; either way
        /// the RGB_565 work bitmap is recycled at the end.
        /// </summary>
        async private Task detectFaces(Bitmap source, ImageSource imagesource)
        {
            // Read before the awaits, as a button may change idFoto while the copies compress.
            int idFotoAtual = idFoto;
            int width = source.Width;
            int height = source.Height;

            FaceDetector fd;
            // Up to 50 faces can be reported, and the array length also sets the detector's
            // maximum.
            FaceDetector.Face[] faces = new FaceDetector.Face[50];
            // Android's FaceDetector accepts only RGB_565 bitmaps, so the source is redrawn into
            // one of that format with dithering.
            Bitmap bitmap565 = Bitmap.CreateBitmap(width, height, Bitmap.Config.Rgb565);
            Paint ditherPaint = new Paint();
            Paint drawPaint = new Paint();

            ditherPaint.Dither = true;
            drawPaint.Color = Android.Graphics.Color.GreenYellow;


            drawPaint.SetStyle(Paint.Style.Stroke);
            drawPaint.StrokeWidth = 2;
            Canvas canvas = new Canvas();
            canvas.SetBitmap(bitmap565);

            canvas.DrawBitmap(source, 0, 0, ditherPaint);
            fd = new FaceDetector(width, height, faces.Length);
            int count = fd.FindFaces(bitmap565, faces);

            PointF midpoint = new PointF();

            float eyesDistance = 0;
            float confidence = 0;

            if (count > 0)
            {
                // Only the first detected face is boxed and scored, even when count is higher.
                for (int i = 0; i < 1; i++)
                {
                    faces[i].GetMidPoint(midpoint);

                    eyesDistance = faces[i].EyesDistance();
                    confidence = faces[i].Confidence();

                    // The box reaches eyesDistance on each side of the midpoint and is shifted
                    // down by a third of eyesDistance. Example: midpoint (100, 80) and
                    // eyesDistance 30 give left 70, top 60, right 130, bottom 120.
                    canvas.DrawRect(
                        (int)midpoint.X - eyesDistance,
                       (int)midpoint.Y + eyesDistance / 3 - eyesDistance,
                        (int)midpoint.X + eyesDistance,
                        (int)midpoint.Y + eyesDistance / 3 + eyesDistance,
                        drawPaint
                        );
                }


                MemoryStream ms = new MemoryStream();
                // The boxed full-size image is JPEG-encoded at quality 50; the bytes are kept so
                // that each stream request gets a fresh MemoryStream.
                await bitmap565.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, ms);
                byte[] imageByteArray = ms.ToArray();

                PhotoCanvas.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArray));

                // Scales down by a whole-number factor taken from the larger of the two ratios to
                // 320, truncated. Example: 1000x700 gives ratios 3.125 and about 2.19, so factor 3
                // and a 333x233 copy; a 500x400 photo gets factor 1 and keeps its size.
                if(width > 320 || height > 320)
                {
                    double fatorReduzirLargura = width / 320d;
                    double fatorReduzirAltura = height / 320d;

                    int fatorFinal = (int)fatorReduzirLargura;

                    if (fatorReduzirLargura < fatorReduzirAltura)
                        fatorFinal = (int)fatorReduzirAltura;

                    width = width / fatorFinal;
                    height = height / fatorFinal;
                }


                // The thumbnail is scaled from the original source, not from bitmap565, so it
                // carries no face box.
                Bitmap bitmapCopia = Bitmap.CreateScaledBitmap(source, width ,
                    height , false);

                MemoryStream msCopia = new MemoryStream();
                await bitmapCopia.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, msCopia);
                byte[] imageByteArrayCopia = msCopia.ToArray();
                // The bytes have already been copied out, so the scaled bitmap is freed at once.
                bitmapCopia.Recycle();

                

                // Slot 0 must be filled first, because candidate scores use minhaConfianca from
                // it.
                switch (idFotoAtual)
                {
                    case 0:
                        idFoto0 = true;
                        PhotoCanvasCopia.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        minhaConfianca = confidence;
                        break;
                    case 1:
                        idFoto1 = true;
                        PhotoCanvasCopia1.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        listaDiferencaConfianca[1] = Math.Abs(minhaConfianca - confidence);
                        break;
                    case 2:
                        idFoto2 = true;
                        PhotoCanvasCopia2.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        listaDiferencaConfianca[2] = Math.Abs(minhaConfianca - confidence);
                        break;
                    case 3:
                        idFoto3 = true;
                        PhotoCanvasCopia3.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        listaDiferencaConfianca[3] = Math.Abs(minhaConfianca - confidence);
                        break;
                    case 4:
                        idFoto4 = true;
                        PhotoCanvasCopia4.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        listaDiferencaConfianca[4] = Math.Abs(minhaConfianca - confidence);
                        break;
                    case 5:
                        idFoto5 = true;
                        PhotoCanvasCopia5.Source = ImageSource.FromStream(() => new MemoryStream(imageByteArrayCopia));
                        listaDiferencaConfianca[5] = Math.Abs(minhaConfianca - confidence);
                        break;

                }




            }
            bitmap565.Recycle();
        }

        /// <summary>
        /// Restores the picking layout and targets slot 0. Replacing slot 0 changes minhaConfianca,
        /// but candidate gaps already stored keep the values computed against the old score.
        /// </summary>
        async private void appBarButtonLoadFoto_Click(object sender, EventArgs e)
        {


            // The header ends with a width request of 400; the same pair of assignments recurs in
            // the other handlers.
            painelCabecalho.WidthRequest = 1000;
            painelCabecalho.WidthRequest = 400;
            // Carregar Foto


            await DisplayAlert("Load photo", "Large photos may take seconds to load.", "Ok");


            myBanner.IsVisible = true;
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;


            // Set before the picker opens, because detectFaces reads idFoto only once the result
            // arrives.
            idFoto = 0;
            servicoPhoto.RetornaCaminhoPicker();

        }

        /// <summary>
        /// Chooses the lowest empty candidate slot from 1 to 5 and opens the picker for it; it
        /// stops with an alert while slot 0 is empty or when all five slots are filled.
        /// </summary>
        async private void appBarButtonAdd_Click(object sender, EventArgs e)
        {

            painelCabecalho.WidthRequest = 1000;
            painelCabecalho.WidthRequest = 400;


            myBanner.IsVisible = true;
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;




            if (!idFoto0)
            {
                await DisplayAlert("", "First add your photo", "ok");
                return;
            }
            if (!idFoto1)
            {
                idFoto = 1;
            }
            else if (!idFoto2)
            {
                idFoto = 2;
            }
            else if (!idFoto3)
            {
                idFoto = 3;
            }
            else if (!idFoto4)
            {
                idFoto = 4;
            }
            else if (!idFoto5)
            {
                idFoto = 5;
            }
            else
            {
                await DisplayAlert("", "All love candidates added", "ok");
                return;
            }


            servicoPhoto.RetornaCaminhoPicker();

        }

        /// <summary>
        /// Pairs the user's photo with the candidate that has the smallest confidence gap, then
        /// switches to the pair view.
        /// </summary>
        private void appBarButtonOk_Click(object sender, EventArgs e)
        {


            painelCabecalho.WidthRequest = 1000;
            painelCabecalho.WidthRequest = 400;


            // Keys are gaps and values are slot numbers; the dictionary sorts keys in ascending
            // order, so First() gives the closest candidate.
            SortedDictionary<double, double> listaOrdenada = new SortedDictionary<double, double>();


            for (int i = 0; i < listaDiferencaConfianca.Length; i++)
            {
                // Skips slot 0 and zero entries; this excludes empty slots and also any candidate
                // whose confidence exactly equals the user's.
                if (i != 0 && listaDiferencaConfianca[i] != 0)
                {
                    try
                    {
                        // Add throws on a duplicate gap, and swallowing that exception keeps the
                        // lower slot on ties. Example: gaps 0.02, 0.05 and 0.02 in slots 1 to 3
                        // make slot 1 the winner.
                        listaOrdenada.Add(listaDiferencaConfianca[i], i);
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            try
            {

                // With no candidates in the dictionary, First() throws and the catch leaves the
                // current view unchanged.
                int id = (int)listaOrdenada.First().Value;

                myBanner.IsVisible = false;
                painelPretedentes.IsVisible = false;
                PhotoCanvas.IsVisible = false;
                painelLogomarca.IsVisible = true;
                painelPar.IsVisible = true;



                // The left picture is always the slot 0 copy; the right one comes from the winning
                // slot.
                canvasPar1.Source = PhotoCanvasCopia.Source;

                switch (id)
                {
                    case 1:
                        canvasPar2.Source = PhotoCanvasCopia1.Source;
                        break;
                    case 2:
                        canvasPar2.Source = PhotoCanvasCopia2.Source;
                        break;
                    case 3:
                        canvasPar2.Source = PhotoCanvasCopia3.Source;
                        break;
                    case 4:
                        canvasPar2.Source = PhotoCanvasCopia4.Source;
                        break;
                    case 5:
                        canvasPar2.Source = PhotoCanvasCopia5.Source;
                        break;

                }
            }
            catch (Exception)
            {
                return;
            }



        }

        /// <summary>
        /// Captures the screen and passes the bytes to the platform share service; if sharing
        /// throws, an alert is shown instead.
        /// </summary>
        async private void appBarButtonPost_Click(object sender, EventArgs e)
        {

            painelCabecalho.WidthRequest = 1000;
            painelCabecalho.WidthRequest = 400;


            byte[] imagem = await DependencyService.Get<IScreenshotManager>().CaptureAsync();

            try
            {

                DependencyService.Get<IShare>().Share(imagem);
            }
            catch (Exception)
            {
                await DisplayAlert("Alert", "There is no App to Send", "Ok");
                return;

            }


        }

        /// <summary>
        /// Each candidate tap first restores the picking layout; only a filled slot then reopens
        /// the picker to replace that slot's photo.
        /// </summary>
        private void PhotoCanvasCopia1Tap_Tapped(object sender, EventArgs e)
        {
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;

            if (!idFoto1)
                return;


            idFoto = 1;
            servicoPhoto.RetornaCaminhoPicker();
        }
        /// <summary>
        /// Same as the slot 1 handler, for slot 2.
        /// </summary>
        private void PhotoCanvasCopia2Tap_Tapped(object sender, EventArgs e)
        {
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;
            if (!idFoto2)
                return;


            idFoto = 2;
            servicoPhoto.RetornaCaminhoPicker();
        }

        /// <summary>
        /// Same as the slot 1 handler, for slot 3.
        /// </summary>
        private void PhotoCanvasCopia3Tap_Tapped(object sender, EventArgs e)
        {
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;
            if (!idFoto3)
                return;


            idFoto = 3;
            servicoPhoto.RetornaCaminhoPicker();
        }

        /// <summary>
        /// Same as the slot 1 handler, for slot 4.
        /// </summary>
        private void PhotoCanvasCopia4Tap_Tapped(object sender, EventArgs e)
        {
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;
            if (!idFoto4)
                return;


            idFoto = 4;
            servicoPhoto.RetornaCaminhoPicker();
        }

        /// <summary>
        /// Same as the slot 1 handler, for slot 5.
        /// </summary>
        private void PhotoCanvasCopia5Tap_Tapped(object sender, EventArgs e)
        {
            painelPretedentes.IsVisible = true;
            PhotoCanvas.IsVisible = true;
            painelLogomarca.IsVisible = false;
            painelPar.IsVisible = false;
            if (!idFoto5)
                return;

            idFoto = 5;
            servicoPhoto.RetornaCaminhoPicker();
        }

        /// <summary>
        /// Opens the help page with whatever app the device uses for that URI.
        /// </summary>
        private void imageHelp_Tapped(object sender, EventArgs e)
        {
            painelCabecalho.WidthRequest = 1000;
            painelCabecalho.WidthRequest = 400;

            Device.OpenUri(new System.Uri("http://help.example/facelove"));

        }



    }
}
