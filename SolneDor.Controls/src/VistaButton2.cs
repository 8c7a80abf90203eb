using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;
using System.Resources;
using System.Security;



namespace SolneDor.Controls
{
    /// <summary>
    /// provides 2 different modes for the control, which can be switch by the State property. The modes are totally independent, so could be different 
    /// in every way
    /// </summary>
    [DefaultEvent("Click")]
    public class VistaButton2 : VistaButton
    {
        /// <summary>
        /// Starts at 0 so the original mode is the one the stored snapshots are first applied to.
        /// It is kept as an int rather than a bool, but the setters below only test for 0 and 1.
        /// </summary>
        private int 
            state = 0;
        #region storage parameters for the diferent modes


        /// <summary>
        /// the image to be displayed when the button is in the original mode
        /// </summary>
        Image mImage0;
        /// <summary>
        /// the highlight color when the button is in the original mode
        /// </summary>
        Color mHighlightColor0;
        /// <summary>
        /// the button color when the button is in the original mode
        /// </summary>
        Color mButtonColor0;
        /// <summary>
        /// the button glow color when the button is in the original mode
        /// </summary>
        Color mGlowColor0;
        /// <summary>
        /// the background image when the button is in the original mode
        /// </summary>
        Image mBackImage0;
        /// <summary>
        /// the base color when the button is in the original mode
        /// </summary>
        Color mBaseColor0;
        /// <summary>
        /// the image to be displayed when the button is in the alternative mode
        /// </summary>
        Image mImage1;
        /// <summary>
        /// the highlight color when the button is in the alternative mode
        /// </summary>
        Color mHighlightColor1;
        /// <summary>
        /// the button color when the button is in the alternative mode
        /// </summary>
        Color mButtonColor1;
        /// <summary>
        /// the button glow color when the button is in the alternative mode
        /// </summary>
        Color mGlowColor1;
        /// <summary>
        /// the background image when the button is in the alternative mode
        /// </summary>
        Image mBackImage1;
        /// <summary>
        /// the base color when the button is in the alternative mode
        /// </summary>
        Color mBaseColor1;

        #endregion 

        /// <summary>
        /// Kept for the designer pattern. Dispose releases it only when it is not null.
        /// </summary>
        private IContainer components;

        // every value is clones to the appropriate variables, to work even without 
        // switching between the modes
        public VistaButton2()
        {
            // The base values are captured after InitializeComponent so both snapshots reflect the
            // control as set up there.
            InitializeComponent();
            // Clone is called only when an image exists, since calling it on null would throw.
            if(this.Image != null)
                mImage0 = (Image)this.Image.Clone();
            mHighlightColor0 = this.HighlightColor;
            mButtonColor0 = this.ButtonColor;
            mGlowColor0 = this.GlowColor;
            if(this.BackImage != null)
                mBackImage0 = (Image)this.BackImage.Clone();
            mBaseColor0 = this.BaseColor;
            // Both modes start as identical copies of the current look, so switching State before
            // anything is configured leaves the button's appearance unchanged.
            if (this.Image != null)
                mImage1 = (Image)this.Image.Clone();
            mHighlightColor1 = this.HighlightColor;
            mButtonColor1 = this.ButtonColor;
            mGlowColor1 = this.GlowColor;
            if (this.BackImage != null)
                mBackImage1 = (Image)this.BackImage.Clone();
            mBaseColor1 = this.BaseColor;
            
        }
        #region private variables
        /// <summary>
        /// -1 means "not set". Any negative value makes createButtonShape fall back to
        /// CornerRadius, and it matches DefaultValue(-1) so the designer does not serialize unset
        /// corners.
        /// </summary>
        private int mCornerRadiusUpperLeft = -1;
        private int mCornerRadiusLowerLeft = -1;
        private int mCornerRadiusUpperRight = -1;
        private int mCornerRadiusLowerRight = -1;
        #endregion
        #region properties

        /// <summary>
        /// Gets or sets the radius for the upper left button corners. If the value is negative, CornerRadius is used.
        /// </summary>
        [DefaultValue(-1)]
        [Category("Appearance")]
        [Description("The radius for the upper left button corners." +
           "If the value is negative, CornerRadius is used.")]
        public int CornerRadiusUpperLeft
        {
            get { return this.mCornerRadiusUpperLeft; }
            set
            {
                // No range check is made here. Any integer is stored and the negative test happens
                // only when the shape is built.
                this.mCornerRadiusUpperLeft = value;
                // The outline depends on this radius, so the control is repainted as soon as it
                // changes.
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the radius for the lower left button corners. If the value is negative, CornerRadius is used.
        /// </summary>
        [DefaultValue(-1)]
        [Category("Appearance")]
        [Description("The radius for the lower left button corners." +
           "If the value is negative, CornerRadius is used.")]
        public int CornerRadiusLowerLeft
        {
            get { return this.mCornerRadiusLowerLeft; }
            set
            {
                this.mCornerRadiusLowerLeft = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the radius for the upper right button corners. If the value is negative, CornerRadius is used.
        /// </summary>
        [DefaultValue(-1)]
        [Category("Appearance")]
        [Description("The radius for the upper right button corners." +
           "If the value is negative, CornerRadius is used.")]
        public int CornerRadiusUpperRight
        {
            get { return this.mCornerRadiusUpperRight; }
            set
            {
                this.mCornerRadiusUpperRight = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the radius for the lower right button corners. If the value is negative, CornerRadius is used.
        /// </summary>
        [DefaultValue(-1)]
        [Category("Appearance")]
        [Description("The radius for the lower right button corners." +
           "If the value is negative, CornerRadius is used.")]
        public int CornerRadiusLowerRight
        {
            get { return this.mCornerRadiusLowerRight; }
            set
            {
                this.mCornerRadiusLowerRight = value;
                this.Invalidate();
            }
        }


        /// <summary>
        /// the state of the button that decides in which of the 2 modes it will be displayed
        /// </summary>
        [DefaultValue(0)]
        [Category("Appearance")]
        [Description("Switches between the 2 states of the button")]
        public int State
        {
            get
            {
                return state;
            }
            set
            {
                // Returning early when the value is unchanged matters: otherwise setting State to
                // its current value would overwrite the visible properties with the stored copies
                // and discard any change made directly to Image, ButtonColor and the rest since
                // the last switch.
                if (state == value)
                    return;
                state = value;
                // Only 0 selects the original look. Any other value, including negatives or 2,
                // falls to the alternative set.
                if (state == 0)
                {
                    // The stored objects themselves are handed to the visible properties.
                    // Switching back and forth reuses the same instances rather than creating new
                    // ones.
                    this.Image = mImage0;
                    this.HighlightColor = mHighlightColor0;
                    this.ButtonColor = mButtonColor0;
                    this.GlowColor = mGlowColor0;
                    this.BackImage = mBackImage0;
                    this.BaseColor = mBaseColor0;
                }
                else
                {
                    this.Image = mImage1;
                    this.HighlightColor = mHighlightColor1;
                    this.ButtonColor = mButtonColor1;
                    this.GlowColor = mGlowColor1;
                    this.BackImage = mBackImage1;
                    this.BaseColor = mBaseColor1;
                }
            }
        }

        /// <summary>
        /// The image displayed on the button that is used to help the user identify
        /// it's function if the text is ambiguous.
        /// </summary>
        [Category("Image")]
        [DefaultValue(null)]
        [Description("The image displayed on the button that is used to help the user identify" +
            "it's function if the text is ambiguous.")]
        public Image Image0
        {
            get
            {
                return this.mImage0;
            }
            set
            {
                this.mImage0 = value;
                // Only the stored copy changes while the alternative mode is showing. The visible
                // Image is left alone until State returns to 0.
                if (state == 0)
                {
                    this.Image = mImage0;
                    
                }
            }
        }

        /// <summary>
        ///   the highlight color of the the button in the original mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        [Description("The colour of the highlight on the top of the button.")]
        public Color HighlightColor0
        {
            get
            {
                return this.mHighlightColor0;
            }
            set
            {
                // Setting a colour for a mode never switches modes. It is stored, and applied
                // immediately only if that mode is the current one.
                this.mHighlightColor0 = value;
                if (state == 0)
                {
                    this.HighlightColor = mHighlightColor0;
                    
                }
            }
        }
        /// <summary>
        /// the button color of the the button in the original mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        [Description("The bottom color of the button that will be drawn over the base color.")]
        public Color ButtonColor0
        {
            get
            {
                return this.mButtonColor0;
            }
            set
            {
                this.mButtonColor0 = value;
                if (state == 0)
                {
                    this.ButtonColor = mButtonColor0;
                   
                }
            }
        }
        
        /// <summary>
        /// The glow color of the button in the original mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "141,189,255")]
        [Description("The colour that the button glows when the mouse is " +
            "inside the client area.")]
        public Color GlowColor0
        {
            get
            {

                return this.mGlowColor0;
            }
            set
            {
                this.mGlowColor0 = value;
                if (state == 0)
                {
                    this.GlowColor = mGlowColor0;
                    
                }
            }
        }

        /// <summary>
        /// The background image of the button in the original mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("The background image for the button, this image is " +
            "drawn over the base color of the button.")]
        public Image BackImage0
        {
            get
            {

                return this.mBackImage0;
            }
            set
            {
                this.mBackImage0 = value;
                if (state == 0)
                {
                    this.BackImage = mBackImage0;
                    
                }
            }
        }

        /// <summary>
        /// The base color of the button in the original mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        [Description("The backing color that the rest of" +
            "the button is drawn. For a glassier effect set this " +
            "property to Transparent.")]
        public Color BaseColor0
        {
            get
            {
                return this.mBaseColor0;
            }
            set
            {

                this.mBaseColor0 = value;
                if (state == 0)
                {
                    this.BaseColor = mBaseColor0;
                    
                }
            }
        }
        /// <summary>
        /// The image displayed on the button that is used to help the user identify
        /// it's function if the text is ambiguous. the image of the the button in the alternative mode
        /// </summary>
        [Category("Image")]
        [DefaultValue(null)]
        [Description("The image displayed on the button that is used to help the user identify" +
            "it's function if the text is ambiguous.")]
        public Image Image1
        {
            get
            {
                return this.mImage1;
            }
            set
            {
                this.mImage1 = value;
                // The alternative look is pushed to the visible properties only while State equals
                // 1. Otherwise it is just stored and shown on the next switch. Because of this,
                // the designer may assign State before or after the mode properties and the button
                // still ends up showing the right set.
                if (state == 1)
                {
                    this.Image = mImage1;
                   
                }
            }
        }
        /// <summary>
        /// the highlight color of the image the button in the alternative mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        [Description("The colour of the highlight on the top of the button.")]
        public Color HighlightColor1
        {
            get
            {
                return this.mHighlightColor1;
            }
            set
            {
                this.mHighlightColor1 = value;
                if (state == 1)
                {
                    this.HighlightColor = mHighlightColor1;

                }
            }
        }

        /// <summary>
        /// The button color of the button in the alternative mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        [Description("The bottom color of the button that will be drawn over the base color.")]
        public Color ButtonColor1
        {
            get
            {
                return this.mButtonColor1;
            }
            set
            {
                this.mButtonColor1 = value;
                if (state == 1)
                {
                    this.ButtonColor = mButtonColor1;
                    
                }
            }
        }
        /// <summary>
        /// The glow color of the image the button in the alternative mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "141,189,255")]
        [Description("The colour that the button glows when the mouse is " +
            "inside the client area.")]
        public Color GlowColor1
        {
            get
            {
                return this.mGlowColor1;
            }
            set
            {
                this.mGlowColor1 = value;
                if (state == 1)
                {
                    this.GlowColor = mGlowColor1;
                    
                }
            }
        }
        /// <summary>
        /// The background image of the button in the alternative mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("The background image for the button, this image is " +
        "drawn over the base color of the button.")]
        public Image BackImage1
        {
            get
            {
                return this.mBackImage1;
            }
            set
            {
                this.mBackImage1 = value;
                if (state == 1)
                {
                    this.BackImage = mBackImage1;
                    
                }
            }
        }
        /// <summary>
        /// The base color of the button in the alternative mode
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        [Description("The backing color that the rest of" +
        "the button is drawn. For a glassier effect set this " +
        "property to Transparent.")]
        public Color BaseColor1
        {
            get
            {
                return this.mBaseColor1;
            }
            set
            {

                this.mBaseColor1 = value;
                if (state == 1)
                {
                    this.BaseColor = mBaseColor1;
                    
                }
            }
        }

        #endregion


        /// <summary>
        /// We override this method so the corner of the button follows the
        /// values of the new properties.
        /// </summary>
        /// <param name="r">The rectangle is where we plan to draw.</param>
        /// <returns></returns>
        protected override GraphicsPath createButtonShape(Rectangle r)
        {
            // RoundRect takes the radii clockwise from the upper left: upper left, upper right,
            // lower right, lower left. This is not the order the properties are declared in. With
            // CornerRadius 8, CornerRadiusUpperLeft -1 and CornerRadiusLowerRight 0, the radii
            // passed are 8, 8, 0, 8.
            return RoundRect(r, CornerRadiusUpperLeft < 0 ? this.CornerRadius : CornerRadiusUpperLeft,
                CornerRadiusUpperRight < 0 ? this.CornerRadius : CornerRadiusUpperRight,
                CornerRadiusLowerRight < 0 ? this.CornerRadius : CornerRadiusLowerRight,
                CornerRadiusLowerLeft < 0 ? this.CornerRadius : CornerRadiusLowerLeft);
        }


        #region Dispose code
        protected override void Dispose(bool disposing)
        {
            // components is never assigned by InitializeComponent, so it can be null here and must
            // be checked before disposing.
            if (disposing && components != null) components.Dispose();
            // The base class is always given the chance to release its own resources, whether or
            // not disposing is true.
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "VistaButton2";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
