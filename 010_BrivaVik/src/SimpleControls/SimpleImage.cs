/*
 * Displays an Image inside the control's client area, with an optional scale factor. The preferred
 * size is the image size times the scale, rounded, or 0 when there is no image. Painting depends
 * on ImageLayout: None draws at the client origin at the scaled size, and Stretch fills the client
 * rectangle. The Image, ImageLayout and Scale setters only store their values; no repaint or
 * re-layout is requested.
 */
using BrivaVik.Signals;
using System;

using System.Drawing;
using System.Windows.Forms;

namespace SimpleControls
{
    public class SimpleImage: SimpleControl
    {
        public enum ImageLayouts { None, Tile, Center, Stretch}

        protected Image image = null;
        protected ImageLayouts imageLayout = ImageLayouts.None;

        public Image Image
        {
            get => image;
            set => image = value;
        }

        public ImageLayouts ImageLayout
        {
            get => imageLayout;
            set => imageLayout = value;
        }

        /// <summary>
        /// Multiplies the image's pixel size both in the preferred size and when drawing with the
        /// None layout.
        /// </summary>
        protected float scale = 1.0f;

        public float Scale
        {
            get => scale;
            set => scale = value;
        }

        protected override int PreferredClientWidth
        {
            get
            {
                // For example, a 200-pixel-wide image at scale 0.5 gives 100; a scale of 0.333
                // gives 66.6, which rounds to 67.
                return image == null ? 0 : (int)Math.Round(image.Width * scale);
            }
        }

        protected override int PreferredClientHeight
        {
            get
            {
                return image == null ? 0 : (int)Math.Round(image.Height * scale);
            }
        }

        /// <summary>
        /// These constructors create a control with no parent. Image.FromFile throws when the file
        /// cannot be read as an image.
        /// </summary>
        public SimpleImage(string filename)
        {
            this.image = Image.FromFile(filename);
        }

        public SimpleImage(Image image)
        {
            this.image = image;
        }
        /// <summary>
        /// These constructors register the control with the parent through the base constructor
        /// before the image is loaded.
        /// </summary>
        public SimpleImage(ISimpleContainer parent, string filename)
            : base(parent)
        {
            this.image = Image.FromFile(filename);
        }

        public SimpleImage(ISimpleContainer parent, Image image)
            : base(parent)
        {
            this.image = image;
        }

        public SimpleImage(ISimpleContainer parent, Rectangle rectangle, string filename)
            : base(parent, rectangle)
        {
            this.image = Image.FromFile(filename);
        }

        public SimpleImage(ISimpleContainer parent, Rectangle rectangle, Image image)
            : base(parent, rectangle)
        {
            this.image = image;
        }

        protected override void OnPaint(PaintEventArgs args)
        {
            if (image != null)
            {
                switch (imageLayout)
                {
                    case ImageLayouts.None:
                        {
                            // Drawn at the client area's top-left corner with float sizes, so a
                            // fractional scale is not rounded here. Anything beyond the bounds is
                            // cut off by the clip set in Paint.
                            args.Graphics.DrawImage(image, ClientRectangle.X, ClientRectangle.Y, image.Width * scale, image.Height * scale);
                        }
                        break;
                    case ImageLayouts.Tile:
                        {
                        }
                        break;

                    case ImageLayouts.Center:
                        break;

                    case ImageLayouts.Stretch:
                        {
                            // Ignores Scale and fits the whole image to the client rectangle,
                            // distorting it when the aspect ratios differ.
                            args.Graphics.DrawImage(image, ClientRectangle);
                        }
                        break;
                }
            }
        }
    }
}
