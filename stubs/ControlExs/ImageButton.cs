// Stand-in for ControlExs.ImageButton, an outside control library that no registry serves: a
// picture box that shows NormalImage, HoverImage while the pointer is over it and DownImage while
// it is pressed, with only the members DraviLor sets.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExs
{
    public class ImageButton : PictureBox
    {
        private Image normalImage;

        public Image NormalImage
        {
            get { return normalImage; }
            set { normalImage = value; Image = value; }
        }

        public Image HoverImage { get; set; }

        public Image DownImage { get; set; }

        public bool IsSmall { get; set; }

        public string ToolTipText { get; set; }

        public DialogResult DialogResult { get; set; }

        private void ShowImage(Image image)
        {
            Image = image ?? normalImage;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            ShowImage(HoverImage);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            ShowImage(normalImage);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            ShowImage(DownImage);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            ShowImage(ClientRectangle.Contains(e.Location) ? HoverImage : normalImage);
            base.OnMouseUp(e);
        }
    }
}
