/*
 * A Windows Forms control that draws one Image scaled to fit its client area, keeping the image's
 * width-to-height ratio, centred and framed by BackColor. A context menu offers Copy and Save
 * Image As for the current Photo. Once EnableInsert supplies a callback, the menu also offers
 * Insert Image, which reads a file the user picks, re-encodes it according to its extension and
 * passes the extension and bytes to that callback instead of setting Photo itself. Setting Photo
 * or Restrict, and any resize, triggers a repaint. Format only tells Save As which file type to
 * offer first, and it must be set for Save As to run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CommonUtils
{
    public class AspectRatioPictureBox : Control
    {
        private Image photo = null;
        /// <summary>
        /// Set only through Format; Save As does nothing while this is null, even when a photo is
        /// shown.
        /// </summary>
        private ImageFormat format = null;
        /// <summary>
        /// When true, OnPaint does not enlarge the image beyond its own pixel size along the
        /// dimension that fills the control.
        /// </summary>
        private bool restrict = false;

        /// <summary>
        /// Set by EnableInsert and called by the Insert menu with the upper-case extension and the
        /// re-encoded bytes.
        /// </summary>
        public event ARPB_LoadImage load_image;

        public AspectRatioPictureBox()
            : base()
        {
            // load menu
            this.ContextMenu = new ContextMenu();
            MenuItem item = new MenuItem("Insert Image...");
            item.Name = "Insert";
            item.Click += new EventHandler(mnuInsert_Click);
            this.ContextMenu.MenuItems.Add(item);
            // Insert stays hidden until EnableInsert receives a non-null callback, so the menu
            // only appears once load_image has a target.
            item.Visible = false;
            item = new MenuItem("Copy");
            item.Name = "Copy";
            item.Click += new EventHandler(mnuCopy_Click);
            this.ContextMenu.MenuItems.Add(item);
            item = new MenuItem("Save Image As...");
            item.Name = "SaveAs";
            item.Click += new EventHandler(mnuSaveAs_Click);
            this.ContextMenu.MenuItems.Add(item);
        }

        public void EnableInsert(ARPB_LoadImage loadmethod)
        {
            // A null callback is ignored and leaves the menu as it was.
            if (loadmethod == null) return;
            this.ContextMenu.MenuItems["Insert"].Visible = true;
            this.load_image = loadmethod;
        }

        private void mnuInsert_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image files (*.jpg, *.jpeg, *.gif, *.png, *.bmp, *.tif, *.tiff)|*.jpg;*.jpeg;*.gif;*.png;*.bmp;*.tif;*.tiff";
            // show dialog
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // load image and get file extension and type
                Image img = Image.FromFile(dlg.FileName);
                // Takes the text after the last dot, so 'photo.Jpeg' gives 'JPEG'; the switch
                // below maps both JPG spellings, and both TIF spellings, to one encoder each.
                string ext = dlg.FileName.Substring(dlg.FileName.LastIndexOf('.') + 1).Trim().ToUpper();
                MemoryStream ms = new MemoryStream();
                byte[] bytes;
                // The image is saved again in the format its extension names, so the bytes passed
                // on match ext; any other extension shows an error box and the callback is not
                // called.
                switch (ext)
                {
                    case "JPG":
                    case "JPEG":
                        img.Save(ms, ImageFormat.Jpeg);
                        bytes = ms.ToArray();
                        break;
                    case "GIF":
                        img.Save(ms, ImageFormat.Gif);
                        bytes = ms.ToArray();
                        break;
                    case "PNG":
                        img.Save(ms, ImageFormat.Png);
                        bytes = ms.ToArray();
                        break;
                    case "BMP":
                        img.Save(ms, ImageFormat.Bmp);
                        bytes = ms.ToArray();
                        break;
                    case "TIF":
                    case "TIFF":
                        img.Save(ms, ImageFormat.Tiff);
                        bytes = ms.ToArray();
                        break;
                    default:
                        MessageBox.Show("Unknown image format", "Error inserting image", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                }
                // update
                this.load_image(ext, bytes);
            }
        }

        private void mnuCopy_Click(object sender, EventArgs e)
        {
            // Puts the image itself on the clipboard; with no photo, Copy does nothing.
            if (this.photo != null) Clipboard.SetImage(this.photo);
        }

        private void mnuSaveAs_Click(object sender, EventArgs e)
        {
            if ((this.photo == null) || (this.format == null)) return;
            string filename = "";
            string ext = "jpg";
            Queue<typError> errq = new Queue<typError>();
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                // This local shadows the field: the field picks the default filter, and the local
                // holds the format taken from the returned file name.
                ImageFormat format;
                dlg.RestoreDirectory = true;
                dlg.Filter = "JPEG file (*.jpg)|*.jpg|GIF file (*.gif)|*.gif|PNG file (*.png)|*.png|BMP file (*.bmp)|*.bmp|TIFF file (*.tiff)|*.tiff";
                dlg.AddExtension = true;
                // Preselects the filter and default extension that match the stored Format; a
                // format outside this list leaves JPEG as the default.
                if (this.format.Equals(ImageFormat.Jpeg)) { ext = "jpg"; dlg.FilterIndex = 1; }
                else if (this.format.Equals(ImageFormat.Gif)) { ext = "gif"; dlg.FilterIndex = 2; }
                else if (this.format.Equals(ImageFormat.Png)) { ext = "png"; dlg.FilterIndex = 3; }
                else if (this.format.Equals(ImageFormat.Bmp)) { ext = "bmp"; dlg.FilterIndex = 4;  }
                else if (this.format.Equals(ImageFormat.Tiff)) { ext = "tiff"; dlg.FilterIndex = 5;  }
                dlg.DefaultExt = ext;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    filename = dlg.FileName;
                    // The format written is decided by the extension of the returned file name,
                    // not by the selected filter index.
                    ext = filename.Substring(filename.LastIndexOf('.') + 1);
                    switch (ext.ToUpper())
                    {
                        case "JPG":
                        case "JPEG":
                            format = ImageFormat.Jpeg;
                            break;
                        case "GIF":
                            format = ImageFormat.Gif;
                            break;
                        case "PNG":
                            format = ImageFormat.Png;
                            break;
                        case "BMP":
                            format = ImageFormat.Bmp;
                            break;
                        case "TIF":
                        case "TIFF":
                            format = ImageFormat.Tiff;
                            break;
                        default:
                            // Caught below and shown in the error box, so nothing is written.
                            throw new Exception("Unknown image format '" + ext + "'");
                    }
                    photo.Save(filename, format);
                }
            }
            catch (Exception exc)
            {
                // Dialog, format and Save failures all end here as a message, and the method does
                // not rethrow.
                MessageBox.Show(exc.Message, "Error saving image", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public Image Photo
        {
            get { return this.photo; }
            set
            {
                this.photo = value;
                // Repaints so the new image, or the plain background when null, shows at once.
                Invalidate();
            }
        }

        public ImageFormat Format
        {
            get { return this.format; }
            // No repaint, because the format affects only Save As, not drawing.
            set { this.format = value; }
        }

        public bool Restrict
        {
            get { return this.restrict; }
            set { this.restrict = value; Invalidate(); }
        }

       
        protected override void OnResize(EventArgs e)
        {
            // Repaints on every size change, because the fitted rectangle depends on ClientSize.
            Invalidate();
            base.OnResize(e);
        }

        /// <summary>
        /// Left empty so the default background erase is skipped; OnPaint paints the background
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // paint picture if present
            if (photo != null)
            {

                Rectangle sourceRect = new Rectangle(0, 0, photo.Width, photo.Height);
                Rectangle destRect;

                // Compares width-to-height ratios: a picture relatively narrower than the control
                // fills the height and is centred horizontally; otherwise it fills the width and
                // is centred vertically.
                if ((float)photo.Width / (float)photo.Height < (float)this.ClientSize.Width / (float)this.ClientSize.Height)
                {
                    // destination taller than picture, scale picture to fit control
                    int height = this.ClientSize.Height;
                    if (this.restrict)
                        height = Math.Min(height, photo.Height);
                    int ypos = (this.ClientSize.Height - height) / 2;
                    // Multiplied and divided as ints, so the result is truncated before it becomes
                    // a float. Example: a 300x400 photo in a 200x200 control gives height 200,
                    // width 200*300/400 = 150 and xpos 25.
                    float width = height * photo.Width / photo.Height;
                    int xpos = (int)((this.ClientSize.Width - width) / 2);

                    destRect = new Rectangle(xpos, ypos, (int)width, height);
                }
                else
                {
                    // destination wider than picture
                    int width = this.ClientSize.Width;
                    if (this.restrict)
                        width = Math.Min(width, photo.Width);
                    int xpos = (this.ClientSize.Width - width) / 2;
                    // Example: a 400x300 photo in a 200x200 control gives width 200, height 150
                    // and ypos 25. With Restrict, a 100x50 photo keeps width 100 at xpos 50 and
                    // height 50 at ypos 75.
                    float height = width * photo.Height / photo.Width;
                    int ypos = (int)((this.ClientSize.Height - height) / 2);

                    destRect = new Rectangle(xpos, ypos, width, (int)height);
                }
                using (Brush white = new SolidBrush(Color.White))
                {
                    // White under the image shows through transparent pixels instead of leaving
                    // earlier content visible.
                    e.Graphics.FillRectangle(white, destRect);
                }
                // Draws the whole source image scaled into destRect.
                e.Graphics.DrawImage(photo, destRect, sourceRect, GraphicsUnit.Pixel);
                // fill unused area with background color
                using (Brush bkg = new SolidBrush(this.BackColor))
                {
                    // Paints the four margins around destRect with BackColor.
                    e.Graphics.FillRectangle(bkg, 0, 0, destRect.Left, Height);				// left part
                    e.Graphics.FillRectangle(bkg, 0, 0, Width, destRect.Top);					// top
                    e.Graphics.FillRectangle(bkg, 0, destRect.Bottom, Width, Bottom - destRect.Bottom); // bottom
                    e.Graphics.FillRectangle(bkg, destRect.Right, 0, Right - destRect.Right, Height);  // right part
                }
            }
            else
            {
                // no image, paint whole area with BackColor
                e.Graphics.Clear(this.BackColor);
            }
        }
    }
}
