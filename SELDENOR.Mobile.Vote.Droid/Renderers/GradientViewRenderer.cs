/*
 * Paints a vertical linear gradient behind a Xamarin.Forms view's children on Android. The two
 * colors are copied from the GradientView element when it is first attached and again whenever
 * either color property changes, and each copy is followed by Invalidate so that DispatchDraw
 * repaints with the stored values.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
	public class GradientViewRenderer : VisualElementRenderer<View>
	{
		private Color StartColor
        {
			get;
			set;
        }

		private Color EndColor
        {
			get;
			set;
        }

		public GradientViewRenderer(Context context) : base(context)
		{
		}

		protected override void DispatchDraw(Canvas canvas)
		{
			// The gradient runs from y=0 to the current Height and is rebuilt on every draw, so it
			// follows size changes; Clamp extends the end colors past that range.
			LinearGradient gradient =
				new LinearGradient(0, 0, 0, Height, StartColor.ToAndroid(), EndColor.ToAndroid(),
				                   Shader.TileMode.Clamp);

			var paint = new Paint
			{
				Dither = true
			};

			paint.SetShader(gradient);
			// The whole canvas is filled before base.DispatchDraw, so child views are drawn on top
			// of the gradient.
			canvas.DrawPaint(paint);

			base.DispatchDraw(canvas);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<View> e)
		{
			base.OnElementChanged(e);

			// Colors are read only on first attachment; a swap from an old element returns early.
			if (e.OldElement != null || Element == null)
				return;

			try
			{
                // If the element is not a GradientView, the as-cast yields null and the exception
                // that follows is written to debug output.
                var view = e.NewElement as GradientView;
				StartColor = view.GradientStartColor;
				EndColor = view.GradientEndColor;

				Invalidate();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(@"			ERROR: ", ex.Message);
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Names are matched as literal strings; any other change goes straight to the base
			// handler.
			if (e.PropertyName == "GradientStartColor" || e.PropertyName == "GradientEndColor")
			{
                StartColor = (Element as GradientView).GradientStartColor;
				EndColor = (Element as GradientView).GradientEndColor;

				Invalidate();
			}

			base.OnElementPropertyChanged(sender, e);
		}
	}
}
