/*
 * Draws the dashboard's hexagon-shaped picture frame with SkiaSharp. One paint handler fills the
 * hexagon white, and the other clips the shared bitmap in AppCommonData.tbitmap to the same
 * hexagon. Both handlers map the fixed path onto their canvas the same way: they centre it and
 * scale it to 98% of the canvas height. The image canvas is redrawn when the view model sends the
 * "UpdateStudentImage" message and when the size-changed handler runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using AlnoTo.ViewModel;
using FFImageLoading.Forms;
using FFImageLoading;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using AlnoTo.CustomControls;

namespace AlnoTo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoardPage : ContentPage
    {

        /// <summary>
        /// A closed six-point path in its own units, about 1039 wide and 1200 tall. It is parsed
        /// once per page and reused by both paint handlers, which work from its tight bounds.
        /// </summary>
        SKPath keyholePath = SKPath.ParseSvgPathData(

              "M519.6152422706632 0L1039.2304845413264 300L1039.2304845413264 900L519.6152422706632 1200L0 900L0 300Z");
        public DashBoardPage()
        {

            InitializeComponent();
            // Removing any earlier registration for this page first keeps the same handler from
            // being added twice for this message.
            MessagingCenter.Unsubscribe<DashBoardViewModel>(this, "UpdateStudentImage");
            MessagingCenter.Subscribe<DashBoardViewModel>(this, "UpdateStudentImage", 
                                                          (sender) => {
                                                              // This only marks the canvas dirty; the redraw
                                                              // itself happens in canvasView's paint handler on
                                                              // the next pass.
                                                              canvasView.InvalidateSurface();
                                                          });
        }

        protected override void OnAppearing()
        {         
            base.OnAppearing();
        }

        void CachedImage_Error(object sender, CachedImageEvents.ErrorEventArgs e)
        {

        }

        void Handle_SizeChanged(object sender, EventArgs e)
        {
            canvasView.InvalidateSurface();
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;

            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();
            // Get path bounds
            SKRect pathBounds;
            keyholePath.GetTightBounds(out pathBounds);
            canvas.Translate(info.Width / 2, info.Height / 2);                      // Translate to center
            // For a 1000x600 canvas this gives 0.98*600/1200 = 0.49, so the 1200-unit-tall path
            // ends up 588 pixels tall.
            canvas.Scale((0.98f * info.Height) / pathBounds.Height);                // Scale
            canvas.Translate(-pathBounds.MidX, -pathBounds.MidY);                   // Translate path to center

            canvas.ClipPath(keyholePath);
            // The clip keeps the transformed hexagon in device pixels. Resetting the matrix lets
            // the bitmap rectangle below be given in plain canvas pixels while it is still cut to
            // the hexagon.
            canvas.ResetMatrix();

            if (AppCommonData.tbitmap != null)
            {
            	// The destination is a square of side info.Height centred horizontally; for
            	// 1000x600 that is (200,0)-(800,600). The bitmap is stretched into it whatever its
            	// own aspect ratio.
            	canvas.DrawBitmap(AppCommonData.tbitmap, new SKRect((info.Width - info.Height) / 2, 0, (info.Width + info.Height) / 2, info.Height));
            }
        }

        void Handle_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;

            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();
            // Get path bounds
            SKRect pathBounds;
            keyholePath.GetTightBounds(out pathBounds);
            canvas.Translate(info.Width / 2, info.Height / 2);                      // Translate to center
            canvas.Scale((0.98f * info.Height) / pathBounds.Height);                // Scale
            canvas.Translate(-pathBounds.MidX, -pathBounds.MidY);                   // Translate path to center

            canvas.ClipPath(keyholePath);

            using (SKPaint paint = new SKPaint())
            {
                
                // The matrix is not reset here, so the fill and the clip share the scaled
                // coordinates and the whole hexagon turns white.
                paint.Style = SKPaintStyle.Fill;
                paint.Color = SKColors.White;
                canvas.DrawPath(keyholePath, paint);
            }
        }
    }
}
