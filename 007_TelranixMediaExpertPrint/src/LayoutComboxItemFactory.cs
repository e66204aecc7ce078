/*
 * Builds small preview images for a layout picker, each wrapped in a LayoutComboBoxItem with a
 * label. The constructor loads a page image and a custom-layout badge from packed resources, then
 * derives a copy of the page turned a quarter turn. SetThumbnail can swap in another page image
 * and rebuilds that rotated copy. CreateComboxItem draws a grid of scaled page images into a
 * ThumbnailWidth by ThumbnailHeight canvas, and CreateCustom draws one page with the badge centred
 * over it. Drawing is done with System.Drawing bitmaps, which are converted to frozen WPF images;
 * Release disposes the held bitmaps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Interop;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// Pairs a preview image with its label; Text starts as an empty string.
    /// </summary>
    public class LayoutComboBoxItem
    {
        private BitmapImage _image;
        private string _text = "";

        public BitmapImage Image
        {
            get { return _image; }
            set { _image = value; }
        }
       
        public string Text 
        {
            get{return _text;}
            set { _text = value; }
        }
    }

    public class LayoutComboxItemFactory
    {
        /// <summary>
        /// Page image drawn into every preview; CreateCustom and CreateCellsImage read it without a
        /// null check.
        /// </summary>
        private Bitmap _thumbnail;
        /// <summary>
        /// Copy of _thumbnail with width and height swapped, used when grid cells are narrower than
        /// they are tall.
        /// </summary>
        private Bitmap _thumbnailRotated;
        /// <summary>
        /// Badge drawn unscaled in the centre of the custom-layout preview; CreateCustom returns
        /// null without it.
        /// </summary>
        private Bitmap _custom;
        /// <summary>
        /// Canvas size of every preview in pixels; it also caps the grid at one cell per 4 pixels
        /// on each axis.
        /// </summary>
        private int _thumbnailHeight = 32;
        private int _thumbnailWidth = 24;

        public LayoutComboxItemFactory()
        {
            LoadThumbnail();
        }

        /// <summary>
        /// Frees the three bitmaps, but the fields keep pointing at them, so nothing should be
        /// drawn with this factory afterwards.
        /// </summary>
        public void Release()
        {
            if(_thumbnailRotated!=null)
            {
                _thumbnailRotated.Dispose();                
            }
            if(_thumbnail!=null)
            {
                _thumbnail.Dispose();
            }
            if (_custom != null)
            {
                _custom.Dispose();
            }
        }

        /// <summary>
        /// A new size only affects previews created later; items already made keep their images.
        /// </summary>
        public int ThumbnailWidth
        {
            get{ return _thumbnailWidth;}
            set{_thumbnailWidth = value;}
        }

        public int ThumbnailHeight
        {
            get { return _thumbnailHeight; }
            set { _thumbnailHeight = value; }
        }

        /// <summary>
        /// Makes a canvas with swapped dimensions, rotates the drawing transform by -90 degrees
        /// about its centre, and draws the page centred, so the turned page exactly fills the
        /// canvas. Example: a 30x40 page gives a 40x30 canvas with the rect at (5,-5), 30x40;
        /// rotated about (20,15), it covers 0..40 by 0..30.
        /// </summary>
        private void CreateVerticalThumbnail()
        {
            // With no page image there is nothing to rotate, and _thumbnailRotated is left as it
            // is.
            if(_thumbnail == null)
                return;

            Bitmap bmpRotated = new Bitmap(_thumbnail.Height,_thumbnail.Width);
            Rectangle rect;
             Graphics g = Graphics.FromImage(bmpRotated);
             System.Drawing.Drawing2D.Matrix matrix1 = new System.Drawing.Drawing2D.Matrix();
             matrix1.RotateAt(-90, new PointF(bmpRotated.Width / 2.0f, bmpRotated.Height / 2.0f));
             g.Transform = matrix1;
             g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
             rect = new Rectangle();
             rect.X = (bmpRotated.Width - _thumbnail.Width) / 2;
             rect.Y = (bmpRotated.Height - _thumbnail.Height) / 2;
             rect.Width = _thumbnail.Width;
             rect.Height = _thumbnail.Height;
             
             g.DrawImage(_thumbnail, rect, 0, 0, _thumbnail.Width, _thumbnail.Height,
             GraphicsUnit.Pixel, null);
             
             matrix1.Dispose();
             g.Dispose();

            _thumbnailRotated = bmpRotated;
        }

        /// <summary>
        /// Replaces the page with a copy of bitmapImage, disposing the old page and its rotated
        /// copy before building a new rotation. Null input changes nothing.
        /// </summary>
        public void SetThumbnail(BitmapImage bitmapImage)
        {
            if (bitmapImage == null)
            {
                return;
            }
            // Round-tripping through a BMP stream converts the WPF image into a System.Drawing
            // bitmap.
            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            encoder.Save(stream);
            Bitmap bitmap;
            // Copying into a second Bitmap detaches the result from the stream, which a
            // stream-built GDI+ bitmap otherwise needs to keep open for its whole lifetime.
            using (var loaded = new Bitmap(stream))
            {
                bitmap = new Bitmap(loaded);
            }
            if (_thumbnail != null)
            {
                _thumbnail.Dispose();
            }
            _thumbnail = bitmap;
            if (_thumbnailRotated != null)
            {
                _thumbnailRotated.Dispose();
                // Set to null so that CreateVerticalThumbnail's result is the only rotation kept
                // for the new page.
                _thumbnailRotated = null;
            }
            CreateVerticalThumbnail();
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Decodes the image at url, including pack URIs, and returns a stream-independent
        /// System.Drawing copy made through BMP encoding.
        /// </summary>
        private Bitmap LoadBitmap(string url)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(url, UriKind.RelativeOrAbsolute);
            image.EndInit();
            image.Freeze();

            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
            Bitmap bitmap;
            using (var loaded = new Bitmap(stream))
            {
                bitmap = new Bitmap(loaded);
            }
            stream.Close();
            stream.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Same conversion as LoadBitmap but through PNG, which keeps any alpha channel of the
        /// source.
        /// </summary>
        private Bitmap LoadPng(string url)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(url, UriKind.RelativeOrAbsolute);
            image.EndInit();
            image.Freeze();            

            MemoryStream stream = new MemoryStream();
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            encoder.Save(stream);
            Bitmap bitmap;
            using (var loaded = new Bitmap(stream))
            {
                bitmap = new Bitmap(loaded);
            }
            stream.Close();
            stream.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Order matters: the rotated copy is derived from _thumbnail, so the page must be loaded
        /// before CreateVerticalThumbnail runs.
        /// </summary>
        private void LoadThumbnail()
        {
            _thumbnail = LoadBitmap("pack://application:,,,/Telranix.MediaExpert.Print;component/res/layout_image.png");
            CreateVerticalThumbnail();

            _custom = LoadPng("pack://application:,,,/Telranix.MediaExpert.Print;component/res/custom_layout.png");   
        }

        /// <summary>
        /// Any row and column values are accepted, because CreateCellsImage clamps them to the grid
        /// the canvas can hold.
        /// </summary>
        public LayoutComboBoxItem CreateComboxItem(int row,int column,string text)
        {
            LayoutComboBoxItem item = new LayoutComboBoxItem();

            item.Image = CreateCellsImage(row,column);
            item.Text = text;
            return item;
        }

        /// <summary>
        /// Fits the page inside the 1-pixel border while keeping its aspect ratio and centres it on
        /// the axis with spare room. The badge is then drawn at its own size in the middle of the
        /// canvas.
        /// </summary>
        public LayoutComboBoxItem CreateCustom(string text)
        {
            if(_custom==null)
            {
                return (null);
            }

            LayoutComboBoxItem item = new LayoutComboBoxItem();
            Bitmap finalBmp = new Bitmap(_thumbnailWidth,_thumbnailHeight);
            
            Graphics g = Graphics.FromImage(finalBmp);
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.LightGray, 1.0f);
            Rectangle rect;
            rect = new Rectangle();
            g.Clear(System.Drawing.Color.White);
            g.DrawRectangle(pen, 0, 0, _thumbnailWidth-1, _thumbnailHeight-1);
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            float fScale = 1.0f;
            float fScaleX = (float)(_thumbnailWidth - 2) / (float)_thumbnail.Width;
            float fScaleY = (float)(_thumbnailHeight - 2) / (float)_thumbnail.Height;
            int xPos = 0;
            int yPos = 0;
            int fitWdith = 1;
            int fitHeight = 1;
            // The smaller scale wins so the page fits both ways. Example: on a 24x32 canvas, a
            // 30x40 page gives 22/30 ≈ 0.733 and 30/40 = 0.75, so the scale is 0.733, x is 1, y is
            // 1 + (int)((30 - 29.3) / 2) = 1, and the size is about 22x29.
            if(fScaleX>fScaleY)
            {
                fScale = fScaleY;
                yPos=1;
                xPos = 1+(int)((_thumbnailWidth - 2 - _thumbnail.Width * fScaleY) / 2);
            }
            else
            {
                fScale = fScaleX;
                xPos=1;
                yPos = 1+(int)((_thumbnailHeight - 2 - _thumbnail.Height * fScaleX) / 2);
            }

            fitWdith = (int)(fScale * _thumbnail.Width);
            fitHeight = (int)(fScale * _thumbnail.Height);

            rect.X = xPos;
            rect.Y = yPos;
            rect.Width = fitWdith;
            rect.Height = fitHeight;

            g.DrawImage(_thumbnail, rect, 0, 0, _thumbnail.Width, _thumbnail.Height,
            GraphicsUnit.Pixel, null);

            // The badge is not scaled; if it is larger than the canvas, its offset goes negative
            // and the parts outside the canvas are not drawn.
            rect.X = (_thumbnailWidth - _custom.Width)/2;
            rect.Y = (_thumbnailHeight - _custom.Height)/2;
            rect.Width = _custom.Width;
            rect.Height = _custom.Height;

            g.DrawImage(_custom, rect, 0, 0, _custom.Width, _custom.Height,
            GraphicsUnit.Pixel, null);

            pen.Dispose();
            g.Dispose();

            // GetBitmapImage copies the pixels into its own data, so finalBmp can be disposed
            // right after.
            BitmapImage bitmap = GetBitmapImage(finalBmp);
            bitmap.Freeze();
            finalBmp.Dispose();
            item.Image = bitmap;
            item.Text = text;
            return item;
        }

        private BitmapImage CreateCellsImage(int row,int column,bool bHorizontal = true)
        {
            // Clamps rows and columns to 1..size/4 on each axis; with the default 24x32 canvas
            // that allows at most 8 rows and 6 columns.
            int maxCellRow = _thumbnailHeight/4;
            int maxCellColumn = _thumbnailWidth/4;
            
            if(row>maxCellRow)
            {
                row = maxCellRow;
            }
            if(column>maxCellColumn)
            {
                column = maxCellColumn;
            }
            if(row<1)
            {
                row = 1;
            }
            if(column<1)
            {
                column = 1;
            }
            Bitmap finalBmp = new Bitmap(_thumbnailWidth, _thumbnailHeight);
            Graphics g = Graphics.FromImage(finalBmp);
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.LightGray, 1.0f);
            Rectangle rect;
            rect = new Rectangle();
            g.Clear(System.Drawing.Color.White);
            g.DrawRectangle(pen, 0, 0, _thumbnailWidth-1, _thumbnailHeight-1);
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // Cell pitch is rounded to the nearest pixel and raised to at least 5. Example: 24
            // pixels wide with 5 columns gives 24/5 + 0.5 = 5.3, so 5; 32 high with 3 rows gives
            // 11.17, so 11.
            int xItemSpce = (int)((float)_thumbnailWidth / (float)column + 0.5f);
            int yItemSpace = (int)((float)_thumbnailHeight/(float)row + 0.5f);
            int xPos = 0;
            int yPos = 0;
            if(xItemSpce<5)
            {
                xItemSpce = 5;
            }
            if(yItemSpace<5)
            {
                yItemSpace = 5;
            }

            Bitmap bmpThumbnail = _thumbnail;
            
            // When the cell pitch is narrower than tall, the rotated page is drawn instead; equal
            // pitches keep the upright page.
            if (xItemSpce < yItemSpace)
            {
                bmpThumbnail = _thumbnailRotated;
            }

            // Uses the same fit as CreateCustom, worked out once for the cell size, so the offsets
            // are relative to each cell's top-left corner and every cell reuses them.
            float fScale = 1.0f;
            float fScaleX = (float)(xItemSpce-2) / (float)bmpThumbnail.Width;
            float fScaleY = (float)(yItemSpace-2) / (float)bmpThumbnail.Height;
            int xThumbnailPos =0;
            int yThumbnailPos = 0;
            int fitWdith = 1;
            int fitHeight = 1;
            if(fScaleX>fScaleY)
            {
                fScale = fScaleY;
                yThumbnailPos=1;
                xThumbnailPos = 1+(int)((xItemSpce - 2 - bmpThumbnail.Width * fScaleY) / 2);
            }
            else
            {
                fScale = fScaleX;
                xThumbnailPos=1;
                yThumbnailPos = 1+(int)((yItemSpace - 2 - bmpThumbnail.Height * fScaleX) / 2);
            }

            fitWdith = (int)(fScale * bmpThumbnail.Width);
            fitHeight = (int)(fScale * bmpThumbnail.Height);

            // Cells are filled left to right, then top to bottom, stepping by the pitch; xPos goes
            // back to 0 at the start of each row.
            for (int i = 0; i < row; i++ )
            {
                for (int j = 0; j < column; j++)
                {
                    rect.X = xPos+ xThumbnailPos;
                    rect.Y = yPos+ yThumbnailPos;
                    rect.Width = fitWdith;
                    rect.Height = fitHeight;

                    g.DrawImage(bmpThumbnail, rect, 0, 0, bmpThumbnail.Width, bmpThumbnail.Height,
                    GraphicsUnit.Pixel, null);

                    xPos += xItemSpce;
                }

                yPos += yItemSpace;
                xPos = 0;
            }
            pen.Dispose();
            g.Dispose();
            BitmapImage bitmap = GetBitmapImage(finalBmp);

            bitmap.Freeze();
            finalBmp.Dispose();

            return bitmap;
        }

        /// <summary>
        /// Saves the GDI+ bitmap as BMP and decodes it into a WPF image. OnLoad caching reads every
        /// pixel during EndInit, so the result no longer depends on any stream and can be frozen
        /// for use on other threads.
        /// </summary>
        private BitmapImage GetBitmapImage(Bitmap img)
        {
            BitmapImage btmap = new BitmapImage();
            MemoryStream ms = new MemoryStream();
            img.Save(ms, ImageFormat.Bmp);
            btmap.BeginInit();
            btmap.CacheOption = BitmapCacheOption.OnLoad;
            btmap.StreamSource = new MemoryStream(ms.ToArray());
            btmap.EndInit();
            btmap.Freeze();
            ms.Close();
            ms.Dispose();
            return btmap;
        }
    }   

}
