namespace WindowsFormsApplication1
{
    partial class VideoCanvas
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // VideoCanvas
            // 
            this.AllowDrop = true;
            this.Name = "VideoCanvas";
            this.Size = new System.Drawing.Size(572, 512);
            this.Resize += new System.EventHandler(this.VideoCanvas_Resize);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
