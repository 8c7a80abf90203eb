/*
 * A side-panel UserControl for a camera viewer: it turns clicks on its picture tiles, preset combo
 * box and volume slider into DashboardEventArgs raised through myDashBoardEvent, and the host acts
 * on them. Two properties drive what it shows. Assigning DashboardState reruns SetMode, which
 * swaps each tile's image and enables or hides whole panels for the Disabled, Live or Playback
 * mode. Assigning PlaybackState reruns DisplayPlaybackState, which lights one transport tile. The
 * host fills the PTZ presets with FillPresets or ClearPresets and syncs the speaker with SetMute.
 * It also attaches a subscriber before any click reaches a handler, since every handler invokes
 * the event directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using WindowsFormsApplication1;

namespace DashboardNameSpace
{
    public partial class Dashboard : UserControl
    {
        /// <summary>
        /// Signature of myDashBoardEvent; the DashboardEventArgs carries the operation plus any
        /// date, preset key or volume that goes with it.
        /// </summary>
        public delegate void DashboardEvent(object sender, DashboardEventArgs e);

        /// <summary>
        /// Panel modes applied by SetMode: Disabled greys everything out, Live enables live and PTZ
        /// tiles, Playback enables the transport tiles.
        /// </summary>
        public enum DashboardStateType { Disabled, Live, Playback }

        /// <summary>
        /// Transport state shown by DisplayPlaybackState; each value lights one of the forward,
        /// play, pause or rewind tiles.
        /// </summary>
        public enum DashboardPlaybackStateType { Play, Rewind, Forward, Pause }

        /// <summary>
        /// Applied to BackColor in the constructor, after InitializeComponent has built the child
        /// panels.
        /// </summary>
        Color DashboardBackgorundColor = Color.FromArgb(191, 219, 255);

        /// <summary>
        /// Starts true to match the mute_blue image the designer gives pictSound; SetMute keeps
        /// this flag and the image in step.
        /// </summary>
        bool mute = true;
        /// <summary>
        /// One shared ToolTip that MouseToolTipPTZ shows over the PTZ arrows and zoom regions.
        /// </summary>
        ToolTip myToolTip = new ToolTip();
        /// <summary>
        /// Text of the last PTZ tooltip shown, so repeated MouseMove events over the same region do
        /// not show it again.
        /// </summary>
        string currentToolTip = "";

        /// <summary>
        /// Optional translator; every use is guarded by a null check, so the control works
        /// untranslated when it is never set.
        /// </summary>
        LanguageSupport.Languages myLanguageSupport;

        /// <summary>
        /// Backing field for PlaybackState; write through the property so the tile images follow.
        /// </summary>
        private DashboardPlaybackStateType currentPlaybackState;
        bool MouseDown;
        /// <summary>
        /// Set only while FillPresets rebinds the combo box, so the SelectedValueChanged events
        /// raised by binding do not send GotoPreset.
        /// </summary>
        bool DurringFillPresets;
        /// <summary>
        /// Backing field for DashboardState; SetMode switches on it directly.
        /// </summary>
        DashboardStateType isLive;

        /// <summary>
        /// The single channel to the host: every user action becomes one invocation with a
        /// DashBoardOperation.
        /// </summary>
        public event DashboardEvent myDashBoardEvent;

        /// <summary>
        /// The designer builds the child controls first; Dashboard_Load later forces the Disabled
        /// mode before the control is first shown.
        /// </summary>
        public Dashboard()
        {
            InitializeComponent();
            this.BackColor = DashboardBackgorundColor;
        }

        /// <summary>
        /// Passing null keeps the current tooltips; otherwise pctArm and the children of five
        /// panels get translated tooltips.
        /// </summary>
        public void SetLanguageSupport(LanguageSupport.Languages support)
        {
            myLanguageSupport = support;

            if (myLanguageSupport != null)
            {
                myLanguageSupport.SetToolTip(this, pctArm);
                AddToolTips(panelInput.Controls);
                AddToolTips(panel2.Controls);
                AddToolTips(panelRelay.Controls);
                AddToolTips(pnlPTZ.Controls);
                AddToolTips(pLive.Controls);
            }
        }

        /// <summary>
        /// Only the direct children of the collection are visited; controls nested deeper get no
        /// tooltip from here.
        /// </summary>
        void AddToolTips(Control.ControlCollection myCollection)
        {
            if (myLanguageSupport != null)
            {
                foreach (Control c in myCollection)
                {
                    myLanguageSupport.SetToolTip(this, c);
                }
            }
        }

        /// <summary>
        /// Wired to pictPlay; it raises Play but leaves PlaybackState alone, so the play highlight
        /// changes only when PlaybackState is assigned.
        /// </summary>
        private void btnPlay_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Play));
        }

        /// <summary>
        /// Wired to pctPause: it lights the pause tile through PlaybackState before telling the
        /// host to pause.
        /// </summary>
        private void btnPause_Click(object sender, EventArgs e)
        {
            PlaybackState = DashboardPlaybackStateType.Pause;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Pause));
        }

        /// <summary>
        /// Starts every session in Disabled, with all panels off and greyed, until the host assigns
        /// Live or Playback.
        /// </summary>
        private void Dashboard_Load(object sender, EventArgs e)
        {
            DashboardState = DashboardStateType.Disabled;
        }

        private void btnRewind_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Rewind));
        }

        private void btnJumpBack_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.JumpBackward));
        }

        /// <summary>
        /// Wired to pictLive; the host hears Live first, then SetMode repaints the panel for live
        /// view and clears the playback date.
        /// </summary>
        private void btnLive_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Live));
            DashboardState = DashboardStateType.Live;
        }

        /// <summary>
        /// Wired to pictSnapshot; it only raises Snapshot and changes no state.
        /// </summary>
        private void btnSnapshot_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Snapshot));
        }

        private void Playback()
        {
            DashboardEventArgs e = new DashboardEventArgs(DashBoardOperation.Goto);

            if (lblDate.Text != "")
            {
                e.GotoDate = Convert.ToDateTime(lblDate.Text);
            }
            else
            {
                e.GotoDate = DateTime.Now;
                lblDate.Text = e.GotoDate.ToString();
                pictDate.Refresh();
            }

            DashboardState = DashboardStateType.Playback;

            myDashBoardEvent(this, e);
        }

        /// <summary>
        /// Wired to pctFF: it lights forward_on directly without assigning PlaybackState, so the
        /// stored state keeps its previous value.
        /// </summary>
        private void btnFF_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.forward_on;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.FastForward));
        }

        private void btnJumpFoward_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.JumpFoward));
        }

        private void btnPTZUp_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_Up));
        }

        private void btnPTZDown_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_Down));
        }

        private void btnPTZRight_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_Right));
        }

        private void btnPTZLeft_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_Left));
        }

        private void btnPTZUpLeft_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_UpLeft));
        }

        private void btnPTZUpRight_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_UpRight));
        }

        private void btnPTZDownLeft_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_DownLeft));
        }

        private void btnPTZDownRight_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_DownRight));
        }

        private void pictLive_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Live));
            DashboardState = DashboardStateType.Live;
            pictLive.Image = global::WindowsFormsApplication1.Properties.Resources.live_on;
        }

        private void pctJumpBack_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.JumpBackward));
        }

        private void pctRewind_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.rewind_on;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Rewind));
        }

        private void pctPause_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            PlaybackState = DashboardPlaybackStateType.Pause;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Pause));
        }

        private void pctPlay_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            PlaybackState = DashboardPlaybackStateType.Play;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Playback));
        }

        private void pctFF_Click(object sender, EventArgs e)
        {
            ResetVideoCommandButtons();
            PlaybackState = DashboardPlaybackStateType.Forward;
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.FastForward));
        }

        private void pctJumpFoward_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.JumpFoward));
        }

        private void btnSlow_Click(object sender, EventArgs e)
        {

        }

        private void pictPlayback_Click(object sender, EventArgs e)
        {
            Playback();
            pictPlayback.Image = global::WindowsFormsApplication1.Properties.Resources.Playback_on;
        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Snapshot));
        }

        /// <summary>
        /// Hit test in screen coordinates: the control's client area is mapped to screen space and
        /// the cursor must fall inside it. For a control at screen (100,50) of size 20x15, a cursor
        /// at (119,64) is inside, but (120,55) is outside.
        /// </summary>
        bool OnController(Point cursorPositionScreen, Control mycontrol)
        {
            Rectangle controlRectanglePositionClient = mycontrol.RectangleToScreen(mycontrol.ClientRectangle);

            // Left and top edges are inclusive and right and bottom edges exclusive, so two
            // adjacent regions never both claim a border pixel.
            if ((controlRectanglePositionClient.X <= cursorPositionScreen.X)
                && (cursorPositionScreen.X < controlRectanglePositionClient.X + controlRectanglePositionClient.Width)
                && (controlRectanglePositionClient.Y <= cursorPositionScreen.Y)
                && (cursorPositionScreen.Y < controlRectanglePositionClient.Y + controlRectanglePositionClient.Height))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wired to pictCalendar: it opens a modal date picker and, on OK, sends Goto with the
        /// chosen date and stores that date in lblDate.
        /// </summary>
        private void pictCalendar_Click(object sender, EventArgs e)
        {
            // A new dialog per click, translated before it is shown so its labels are already
            // localized when it opens.
            SelectDateTime myDateTime = new SelectDateTime();
            if (myLanguageSupport != null)
            {
                myLanguageSupport.TranslateForm(myDateTime);
            }

            // When the date strip is showing, the dialog starts at the date in lblDate. That text
            // is parsed with Convert.ToDateTime in the current culture, the same culture
            // DateTime.ToString used to write it.
            if (pictDate.Visible)
            {
                myDateTime.SelectedDateTime = Convert.ToDateTime(lblDate.Text);
            }
            else
            {
                myDateTime.SelectedDateTime = DateTime.Now;
            }

            // The calendar tile stays lit while the modal dialog is open and is set back
            // afterwards whether the user pressed OK or cancelled.
            pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar_on;

            // On cancel nothing is sent and lblDate keeps its previous date.
            if (myDateTime.ShowDialog() == DialogResult.OK)
            {
                DashboardEventArgs argsEvent = new DashboardEventArgs(DashBoardOperation.Goto);
                argsEvent.GotoDate = myDateTime.SelectedDateTime;
                lblDate.Text = myDateTime.SelectedDateTime.ToString();

                myDashBoardEvent(this, argsEvent);

                pictDate.Refresh();
            }

            pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.PTZ_Preset1));
        }

        private void pictDate_Paint(object sender, PaintEventArgs e)
        {
            using (Font myFont = new Font("Arial", 9))
            {
                e.Graphics.DrawString(lblDate.Text, myFont, Brushes.White, new Point(4, 8));
            }
        }

        private void pictDate_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Pressing on the PTZ image finds the arrow or zoom region under the cursor, shows it and
        /// sends its PTZ operation once; nothing repeats while the button is held.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            MouseDown = true;
            CheckPTZPosition(sender);
        }

        /// <summary>
        /// The cursor is read from Cursor.Position in screen coordinates, which is the form
        /// GetDashboard and OnController compare against.
        /// </summary>
        private void CheckPTZPosition(object sender)
        {
            Point cursorPositionScreen = Cursor.Position;
            Control mycontrolPTZ = (Control)sender;
            Point mousePosition = mycontrolPTZ.PointToClient(cursorPositionScreen);

            DashboardNameSpace.DashBoardOperation operation = DashboardNameSpace.DashBoardOperation.None;

            // GetDashboard returns the matched overlay and sets operation through ref; with no
            // match it returns null and operation stays None.
            Control myControl = GetDashboard(cursorPositionScreen, ref operation);

            if (myControl != null)
            {
                // The arrow and zoom pictures start hidden over the PTZ image; showing the matched
                // one gives the pressed feedback, and MouseUp hides it again.
                myControl.Visible = true;
                // Repaints at once so the overlay appears before the event handler, which may take
                // time, runs.
                this.Refresh();
                myDashBoardEvent(this, new DashboardEventArgs(operation));
            }
        }

        /// <summary>
        /// Checks ten regions in a fixed order and the first one holding the cursor wins, so where
        /// regions overlap, the earlier check decides the operation.
        /// </summary>
        Control GetDashboard(Point cursorPositionScreen, ref DashboardNameSpace.DashBoardOperation operation)
        {
            if (OnController(cursorPositionScreen, pictArrowUp))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_Up;
                return pictArrowUp;
            }

            if (OnController(cursorPositionScreen, pictArrowDown))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_Down;
                return pictArrowDown;
            }

            if (OnController(cursorPositionScreen, pictArrowLeft))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_Left;
                return pictArrowLeft;
            }

            if (OnController(cursorPositionScreen, pictRight))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_Right;
                return pictRight;
            }

            if (OnController(cursorPositionScreen, pictZoomIn))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_ZoomIn;
                return pictZoomIn;
            }

            if (OnController(cursorPositionScreen, pictZoomOut))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_ZoomOut;
                return pictZoomOut;
            }

            if (OnController(cursorPositionScreen, pictArrowUpLeft))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_UpLeft;
                return pictArrowUpLeft;
            }

            if (OnController(cursorPositionScreen, pictArrowUpRight))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_UpRight;
                return pictArrowUpRight;
            }

            if (OnController(cursorPositionScreen, pictArrowDownRight))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_DownRight;
                return pictArrowDownRight;
            }

            if (OnController(cursorPositionScreen, pictArrowDownLeft))
            {
                operation = DashboardNameSpace.DashBoardOperation.PTZ_DownLeft;
                return pictArrowDownLeft;
            }

            // A press on the image outside every region yields null, and the caller then sends
            // nothing.
            return null;
        }

        /// <summary>
        /// Releasing the mouse anywhere on the PTZ image hides all ten overlays, whichever one was
        /// shown.
        /// </summary>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            MouseDown = false;

            pictArrowLeft.Visible = false;
            pictRight.Visible = false;
            pictArrowDown.Visible = false;
            pictArrowUp.Visible = false;
            pictArrowUpLeft.Visible = false;
            pictArrowUpRight.Visible = false;
            pictArrowDownLeft.Visible = false;
            pictArrowDownRight.Visible = false;
            pictZoomOut.Visible = false;
            pictZoomIn.Visible = false;
        }

        private void pictureBox1_MouseHover(object sender, EventArgs e)
        {
        }

        private void pictureBox1_MouseEnter(object sender, EventArgs e)
        {
        }

        private void button2_MouseDown(object sender, MouseEventArgs e)
        {

        }

        private void lblDate_TextChanged(object sender, EventArgs e)
        {
            if (lblDate.Text != "")
            {
                pictDate.Visible = true;
            }
            else
            {
                pictDate.Visible = false;
            }
        }

        /// <summary>
        /// Runs on each MouseMove over the PTZ image to show a tooltip for the region under the
        /// cursor; any exception is swallowed so mouse movement never fails.
        /// </summary>
        private void MouseToolTipPTZ(object sender)
        {
            try
            {
                Point cursorPositionScreen = Cursor.Position;
                Control mycontrolPTZ = (Control)sender;
                Point mousePosition = mycontrolPTZ.PointToClient(cursorPositionScreen);

                DashboardNameSpace.DashBoardOperation operation = DashboardNameSpace.DashBoardOperation.None;

                Control myControl = GetDashboard(cursorPositionScreen, ref operation);

                // English text for four operations; the others keep an empty string. GetString may
                // replace the text, keyed by the matched control's Name.
                string text = "";

                switch (operation)
                {
                    case DashBoardOperation.PTZ_Right:
                        text = "Right";
                        break;
                    case DashBoardOperation.PTZ_Up:
                        text = "Up";
                        break;
                    case DashBoardOperation.PTZ_Down:
                        text = "Down";
                        break;
                    case DashBoardOperation.PTZ_ZoomIn:
                        text = "zoom In";
                        break;
                    case DashBoardOperation.PTZ_Left:
                        break;

                }

                // Needs both a matched region and a translator; without language support no PTZ
                // tooltip is shown.
                if (myControl != null && myLanguageSupport != null)
                {
                    myLanguageSupport.GetString(this, myControl.Name, ref text);

                    // Showing only when the text changes stops the tooltip restarting on every
                    // mouse move; it is placed 10,15 pixels into the control and lasts 5000 ms.
                    if (currentToolTip != text)
                    {
                        currentToolTip = text;
                        myToolTip.Show(text, myControl, new Point(10, 15), 5000);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the selected preset's key as GotoPreset, but not while FillPresets is binding and
        /// not when the selection is cleared to index -1.
        /// </summary>
        private void comboPresets_SelectedValueChanged(object sender, EventArgs e)
        {
            if (!DurringFillPresets && comboPresets.SelectedItem != null)
            {
                // The items are KeyValuePair<string, string> because FillPresets binds a
                // BindingSource over a Dictionary<string, string>; the Key goes to the host and
                // the Value is what the list shows.
                KeyValuePair<string, string> selecteditem = (KeyValuePair<string, string>)comboPresets.SelectedItem;
                myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.GotoPreset, selecteditem.Key));
            }
        }

        /// <summary>
        /// Pressed look only; the preset is chosen on MouseUp, and Refresh paints the lit image at
        /// once.
        /// </summary>
        private void pictPreset1_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset1.Image = global::WindowsFormsApplication1.Properties.Resources.Preset1_on;
            this.Refresh();
        }

        /// <summary>
        /// Restores the normal image, then selects the first combo entry, which sends GotoPreset
        /// through comboPresets_SelectedValueChanged.
        /// </summary>
        private void pictPreset1_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset1.Image = global::WindowsFormsApplication1.Properties.Resources.preset1;
            this.Refresh();

            SelectPresetPosition(1);

        }

        private void pictPreset2_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset2.Image = global::WindowsFormsApplication1.Properties.Resources.Preset2_on;
            this.Refresh();
        }

        private void pictPreset2_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset2.Image = global::WindowsFormsApplication1.Properties.Resources.Preset2;
            this.Refresh();

            SelectPresetPosition(2);

        }

        private void pictPreset3_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset3.Image = global::WindowsFormsApplication1.Properties.Resources.Preset3_on;
            this.Refresh();
        }

        private void pictPreset3_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset3.Image = global::WindowsFormsApplication1.Properties.Resources.Preset3;
            this.Refresh();

            SelectPresetPosition(3);
        }

        private void pictPreset4_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset4.Image = global::WindowsFormsApplication1.Properties.Resources.Preset4_on;
            this.Refresh();
        }

        private void pictPreset4_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset4.Image = global::WindowsFormsApplication1.Properties.Resources.Preset4;
            this.Refresh();

            SelectPresetPosition(4);
        }

        private void pictPreset5_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset5.Image = global::WindowsFormsApplication1.Properties.Resources.Preset5_on;
            this.Refresh();
        }

        private void pictPreset5_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset5.Image = global::WindowsFormsApplication1.Properties.Resources.Preset5;
            this.Refresh();

            SelectPresetPosition(5);
        }

        /// <summary>
        /// Maps a 1-based preset button to a combo index. With three presets, position 2 selects
        /// index 1, while position 5 fails the Count check and does nothing.
        /// </summary>
        void SelectPresetPosition(short position)
        {
            if (comboPresets.Items.Count >= position)
            {
                // Clearing to -1 first makes the selection change even when the same preset is
                // pressed twice, so GotoPreset is sent again; the -1 step itself sends nothing
                // because SelectedItem is then null.
                comboPresets.SelectedIndex = -1;
                comboPresets.SelectedIndex = position - 1;
            }
        }

        private void btnOpenTmp_Click(object sender, EventArgs e)
        {
        }

        private void btnUnLock_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wired to the hidden Normal button in the relay panel; it sends RelayNormalMode.
        /// </summary>
        private void btnNormal_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.RelayNormalMode));
        }

        private void btnArm_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Arm));
        }

        private void button3_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.DisArm));
        }

        /// <summary>
        /// Wired to the hidden Arm Next T. Zone button; it sends ArmNormal.
        /// </summary>
        private void btnArmNormal_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.ArmNormal));
        }

        private void btnArmTemp_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.ArmTemp));
        }

        private void btnDisarmTemp_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.DisarmTemp));
        }

        private void btnDisarmNormal_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.DisarmNormal));
        }

        /// <summary>
        /// These accessors hand the host the actual controls, so the host can change their state or
        /// attach its own handlers.
        /// </summary>
        public Control GetArmButton()
        {
            return pctArm;
        }

        public Button GetDisArmButton()
        {
            return btnDisarm;
        }

        public Control GetOpenRelayButton()
        {
            return pictOpenRelay;
        }

        public Control GetCloseRelayButton()
        {
            return pictCloseRelay;
        }

        /// <summary>
        /// Every assignment reruns SetMode, even with an unchanged value, so assigning the current
        /// mode again resets the images and enabled flags.
        /// </summary>
        public DashboardStateType DashboardState
        {
            set
            {
                isLive = value;
                SetMode();
            }

            get
            {
                return isLive;
            }
        }

        /// <summary>
        /// Every assignment resets all transport images through DisplayPlaybackState and then
        /// lights the tile for the new state.
        /// </summary>
        public DashboardPlaybackStateType PlaybackState
        {
            set
            {
                currentPlaybackState = value;
                DisplayPlaybackState();
            }

            get
            {
                return currentPlaybackState;
            }
        }

        /// <summary>
        /// PresetsList must not be null because Count is read first. The flag is held for the whole
        /// rebind so no GotoPreset is sent to the host.
        /// </summary>
        public void FillPresets(Dictionary<string, string> PresetsList)
        {
            DurringFillPresets = true;

            if (PresetsList.Count > 0)
            {
                // DisplayMember shows each dictionary Value and ValueMember names the key;
                // comboPresets_SelectedValueChanged reads the Key from SelectedItem itself.
                comboPresets.DataSource = new BindingSource(PresetsList, null);
                comboPresets.DisplayMember = "Value";
                comboPresets.ValueMember = "key";
                // Runs after binding so Items.Count is already above zero and SetPresetVisible's
                // count check passes.
                SetPresetVisible(true);
                pnlPTZ.Visible = true;
                // Leaves no preset selected after loading; with the flag still set, this selection
                // change sends nothing.
                comboPresets.SelectedIndex = -1;
            }
            else
            {
                // An empty list drops the previous camera's presets, so none of them can be sent.
                comboPresets.DataSource = null;
                SetPresetVisible(false);
            }

            // Cleared only after the bind and the -1 reset, so later user selections send
            // GotoPreset again.
            DurringFillPresets = false;
        }

        /// <summary>
        /// Unlike an empty FillPresets, this also hides the whole PTZ panel, arrows and image
        /// included.
        /// </summary>
        public void ClearPresets()
        {
            comboPresets.DataSource = null;
            SetPresetVisible(false);
            pnlPTZ.Visible = false;
        }

        /// <summary>
        /// Enabled and Visible always move together, so a hidden sound panel can't take input.
        /// </summary>
        public void EnableSound(bool enable)
        {
            panelSound.Enabled = enable;
            panelSound.Visible = enable;
        }

        /// <summary>
        /// Lights one tile and leaves the others in their normal image; pause also refreshes
        /// pictPlay's translated tooltip.
        /// </summary>
        void DisplayPlaybackState()
        {
            ResetVideoCommandButtons();

            switch (PlaybackState)
            {
                case DashboardPlaybackStateType.Forward:
                    pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.forward_on;
                    break;
                case DashboardPlaybackStateType.Play:
                    pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.play_on;
                    break;
                case DashboardPlaybackStateType.Pause:
                    pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause_on;
                    if (myLanguageSupport != null)
                    {
                        myLanguageSupport.SetToolTip(this, pictPlay);
                    }
                    break;
                case DashboardPlaybackStateType.Rewind:
                    pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.rewind_on;
                    break;
            }
        }

        /// <summary>
        /// Presets are hidden first in every mode; only Live shows them again, and only when the
        /// combo box has items.
        /// </summary>
        private void SetMode()
        {
            SetPresetVisible(false);

            switch (isLive)
            {
                case DashboardStateType.Disabled:
                    pictSnapshot.Image = global::WindowsFormsApplication1.Properties.Resources.snapshot_disable;
                    pictLive.Image = global::WindowsFormsApplication1.Properties.Resources.Live_disable;
                    pictPlayback.Image = global::WindowsFormsApplication1.Properties.Resources.Playback_disable;
                    pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar;
                    pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.Play_disable;

                    pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm_disable;
                    pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm_disable;
                    pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay_disable;
                    pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay_disable;

                    pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.Forward_disable;
                    pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.Rewind_disable;
                    pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm_disable;
                    pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.Calendar_disable;
                    pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause_disable;

                    // Disabled turns off every panel and the sound panel, so no event is raised
                    // until the mode changes.
                    EnablePlaybackControls(false);
                    pnlPTZ.Visible = false;
                    pLive.Enabled = false;
                    panelInput.Enabled = false;
                    panel2.Enabled = false;
                    panelRelay.Enabled = false;
                    EnableSound(false);
                    break;

                case DashboardStateType.Live:
                    pictSnapshot.Image = global::WindowsFormsApplication1.Properties.Resources.snapshot;
                    pictLive.Image = global::WindowsFormsApplication1.Properties.Resources.live_on;
                    pictPlayback.Image = global::WindowsFormsApplication1.Properties.Resources.playback;
                    pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar;

                    pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm;
                    pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm;
                    pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay;
                    pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay;
                    pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause2;

                    // The reset runs before EnablePlaybackControls(false), whose disabled images
                    // overwrite the normal ones; swapping the two calls would leave live-mode
                    // transport tiles looking active while disabled.
                    ResetVideoCommandButtons();
                    EnablePlaybackControls(false);
                    // Does not force pnlPTZ visible; the panel shows only if FillPresets made it
                    // visible earlier.
                    SetPresetVisible(true);
                    // Clearing the date means the next calendar dialog starts from the current
                    // time, not from the old playback date.
                    lblDate.Text = "";

                    pictDate.Refresh();
                    pctArm.Enabled = true;
                    pictDisarm.Enabled = true;
                    btnNormal.Enabled = true;
                    btnUnLock.Enabled = true;
                    pLive.Enabled = true;
                    panelInput.Enabled = true;
                    panelRelay.Enabled = true;
                    // EnablePlaybackControls(false) also disabled panel2, so it is enabled again
                    // here. The calendar and playback tiles stay usable while the four transport
                    // tiles remain disabled one by one.
                    panel2.Enabled = true;
                    break;

                // Playback enables the transport tiles and hides the PTZ panel, since camera
                // movement is offered only in Live.
                case DashboardStateType.Playback:

                    // The enable runs before the reset because enabling leaves the disabled images
                    // in place; the reset then restores the normal images.
                    EnablePlaybackControls(true);
                    ResetVideoCommandButtons();
                    pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm;
                    pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm;
                    pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay;
                    pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay;
                    pictSnapshot.Image = global::WindowsFormsApplication1.Properties.Resources.snapshot;
                    pictLive.Image = global::WindowsFormsApplication1.Properties.Resources.live1;
                    pictPlayback.Image = global::WindowsFormsApplication1.Properties.Resources.Playback_on;
                    pictCalendar.Image = global::WindowsFormsApplication1.Properties.Resources.calendar;
                    pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.play_on;
                    pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause_on;

                    panelInput.Enabled = true;
                    panel2.Enabled = true;
                    panelRelay.Enabled = true;
                    pctArm.Enabled = true;
                    pLive.Enabled = true;
                    pictDisarm.Enabled = true;
                    panel2.Visible = true;
                    pnlPTZ.Visible = false;
                    panelInput.Enabled = true;
                    panelRelay.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Turns the four transport tiles and the whole panel2 on or off together; callers that
        /// want panel2 alone on must enable it again afterwards.
        /// </summary>
        private void EnablePlaybackControls(bool enable)
        {
            pctFF.Enabled = enable;
            pctRewind.Enabled = enable;
            pctPause.Enabled = enable;
            pictPlay.Enabled = enable;
            panel2.Enabled = enable;

            // Only disabling swaps images; enabling keeps whatever image is set, so callers follow
            // it with ResetVideoCommandButtons.
            if (!enable)
            {
                pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause_disable;
                pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.Rewind_disable;
                pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.Forward_disable;
                pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.Play_disable;
            }
        }

        /// <summary>
        /// Restores the unlit image on six transport tiles, including the two hidden jump tiles; it
        /// leaves Enabled untouched.
        /// </summary>
        void ResetVideoCommandButtons()
        {
            pctFF.Image = global::WindowsFormsApplication1.Properties.Resources.forward;
            pctJumpBack.Image = global::WindowsFormsApplication1.Properties.Resources.rewind_to_beginning;
            pctJumpFoward.Image = global::WindowsFormsApplication1.Properties.Resources.Forward_to_end;
            pctPause.Image = global::WindowsFormsApplication1.Properties.Resources.pause2;
            pctRewind.Image = global::WindowsFormsApplication1.Properties.Resources.rewind;
            pictPlay.Image = global::WindowsFormsApplication1.Properties.Resources.play;
        }

        /// <summary>
        /// Shows the combo box and preset buttons 1 to 5 together.
        /// </summary>
        void SetPresetVisible(bool visible)
        {
            // A request to show is ignored when the combo box is empty: SetPresetVisible(true)
            // with zero items hides everything.
            visible = visible && (comboPresets.Items.Count > 0);

            comboPresets.Visible = visible;
            pictPreset1.Visible = visible;
            pictPreset2.Visible = visible;
            pictPreset3.Visible = visible;
            pictPreset4.Visible = visible;
            pictPreset5.Visible = visible;
        }

        /// <summary>
        /// Arm and disarm tiles send their operation on Click; their MouseDown and MouseUp handlers
        /// only swap the pressed image.
        /// </summary>
        private void pctArm_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Arm));
        }

        private void pictDisarm_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.DisArm));
        }

        /// <summary>
        /// The relay tiles work the same way: Click sends OpenRelay or CloseRelay, and the mouse
        /// handlers give the pressed look.
        /// </summary>
        private void pictOpenRelay_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.OpenRelay));
        }

        private void pictCloseRelay_Click(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.CloseRelay));
        }

        private void pictureBox2_Click_1(object sender, EventArgs e)
        {

        }

        private void pnlPTZ_Paint(object sender, PaintEventArgs e)
        {

        }

        private void pictPreset6_MouseUp(object sender, MouseEventArgs e)
        {
            pictPreset6.Image = global::WindowsFormsApplication1.Properties.Resources.preset6;
            this.Refresh();

            SelectPresetPosition(6);
        }

        private void pictPreset6_MouseDown(object sender, MouseEventArgs e)
        {
            pictPreset6.Image = global::WindowsFormsApplication1.Properties.Resources.preset6_on;
            this.Refresh();
        }

        private void pictPreset6_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Refresh after each image swap paints the pressed or released look at once rather than on
        /// the next paint cycle.
        /// </summary>
        private void pictOpenRelay_MouseDown(object sender, MouseEventArgs e)
        {
            pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay_on;
            this.Refresh();
        }

        private void pictCloseRelay_MouseDown(object sender, MouseEventArgs e)
        {
            pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay_on;
            this.Refresh();
        }

        private void pictOpenRelay_MouseUp(object sender, MouseEventArgs e)
        {
            pictOpenRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Open_relay;
            this.Refresh();
        }

        private void pictCloseRelay_MouseUp(object sender, MouseEventArgs e)
        {
            pictCloseRelay.Image = global::WindowsFormsApplication1.Properties.Resources.Closed_relay;
            this.Refresh();
        }

        private void pctArm_MouseDown(object sender, MouseEventArgs e)
        {
            pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm_on;
            this.Refresh();
        }

        private void pictDisarm_MouseDown(object sender, MouseEventArgs e)
        {
            pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm_on;
            this.Refresh();
        }

        private void pictDisarm_MouseUp(object sender, MouseEventArgs e)
        {
            pictDisarm.Image = global::WindowsFormsApplication1.Properties.Resources.Disarm;
            this.Refresh();
        }

        private void pctArm_MouseUp(object sender, MouseEventArgs e)
        {
            pctArm.Image = global::WindowsFormsApplication1.Properties.Resources.Arm;
            this.Refresh();
        }

        /// <summary>
        /// Tooltips update as the cursor moves; a press is needed to send a PTZ command.
        /// </summary>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            MouseToolTipPTZ(sender);
        }

        /// <summary>
        /// Green marks the press and keeps the current mute or sound icon; the flag itself changes
        /// only in SetMute.
        /// </summary>
        private void pictSound_MouseDown(object sender, MouseEventArgs e)
        {
            if (mute)
            {
                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.mute_green;
            }
            else
            {
                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.sound_green;
            }

            this.Refresh();
        }

        /// <summary>
        /// WinForms raises Click before MouseUp, so by now SetMute has already toggled the flag and
        /// this paints the blue image of the new state.
        /// </summary>
        private void pictSound_MouseUp(object sender, MouseEventArgs e)
        {
            if (mute)
            {
                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.mute_blue;
            }
            else
            {
                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.sound_blue;
            }

            this.Refresh();
        }

        /// <summary>
        /// A user click flips the current state and asks SetMute to tell the host.
        /// </summary>
        private void pictSound_Click(object sender, EventArgs e)
        {
            bool buttonPressed = true;
            SetMute(!mute, buttonPressed);
        }

        /// <summary>
        /// Sets the icon and the mute flag. Only when buttonPressed is true is Mute or UnMute sent,
        /// so the host can sync the display by calling with the default false without its own
        /// change coming back to it.
        /// </summary>
        public void SetMute(bool enableMute, bool buttonPressed = false)
        {
            if (!enableMute)
            {
                if (buttonPressed)
                {
                    myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.UnMute));                    
                }

                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.sound_blue;
                mute = false;
            }
            else
            {
                if (buttonPressed)
                {
                    myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Mute));
                }

                pictSound.Image = global::WindowsFormsApplication1.Properties.Resources.mute_blue;
                mute = true;
            }

            this.Refresh();
        }

        /// <summary>
        /// Sends every slider change as VolumeChanged; the designer limits the value to 0 to 10 and
        /// starts it at 5.
        /// </summary>
        private void radTrackBar1_ValueChanged(object sender, EventArgs e)
        {
            DashboardEventArgs argsEvent = new DashboardEventArgs(DashBoardOperation.VolumeChanged);
            argsEvent.VolumeLevel = radTrackBar1.Value;
            myDashBoardEvent(this, argsEvent);
        }

        /// <summary>
        /// Reads the slider directly, so it returns 5 until the user moves it.
        /// </summary>
        public int volumeLevel()
        {
            return radTrackBar1.Value;
        }

        /// <summary>
        /// Wired to pictPlayback: it sends Playback but leaves DashboardState unchanged, so the
        /// panel stays in its current mode until DashboardState is assigned.
        /// </summary>
        private void pictPlayback_Click_1(object sender, EventArgs e)
        {
            myDashBoardEvent(this, new DashboardEventArgs(DashBoardOperation.Playback));
        }
    }
}
