/*
 * Loads UI captions and tooltips for one language from the multilang table of an Access database
 * named param, and applies them to Windows Forms and Telerik controls. The two-argument
 * constructor sets up the connection. Init opens it and calls BuildXML, which copies the
 * language's VideoPlus rows into an in-memory XmlDocument shaped /param/multilang/<screen>/f.
 * After that, GetString answers lookups with XPath against that document, and TranslateForm and
 * SetToolTip apply the results. Screens are named "VideoPlus_" plus a form's type name, and each f
 * element is matched to a control name through its field attribute.
 */
using System;
using System.Windows.Forms;
using System.Xml;

using Database;
using Telerik.WinControls;

namespace LanguageSupport
{
    public class Languages
    {
        // This instance of DB is to get the data to build the XML on
        private DB paramConnection;

        // This XML document holds the captions in memory
        private XmlDocument xmlDictionary;

        // The language for which I must build the captions
        private string language = "";

        /// <summary>
        /// Only configures the connection (Access type, directory from Am5Path, database param) and
        /// stores the language; nothing is opened or read until Init.
        /// </summary>
        public Languages(string Am5Path, string myLanguage)
        {
            DB.log.Debug("Languages constructor entered\n");
            this.paramConnection = new DB(DatabaseType.Access);
            this.paramConnection.AccessDatabaseDirPath = Am5Path;
            this.paramConnection.DatabaseName = "param";
            this.language = myLanguage;
            DB.log.Debug("Languages constructor exited\n");
        }

        /// <summary>
        /// Leaves the connection and dictionary null; GetString then returns "" because the null
        /// dictionary throws inside its try block.
        /// </summary>
        public Languages()
        {

        }

        public bool Init()
        {
            // A failed connect is shown to the user in a message box, and Init returns false
            // without building anything.
            this.paramConnection.Init("");
            this.paramConnection.Connect();

            // Make sure I can connect to the Param database
            if (this.paramConnection.Connected == false)
            {
                MessageBox.Show("Cannot reach the Param.mdb file");
                return false;
            }

            DB.log.Debug("After Connecting to param\n");

            // The connection is closed only after BuildXML succeeds; from then on, lookups never
            // touch the database.
            if (this.BuildXML(this.language) == false)
            {
                return false;
            }

            // Close the DB connection too
            this.paramConnection.Close();
            return true;
        }

        private bool BuildXML(string myLanguage)
        {
            // A fresh document replaces any previous one, so calling Init again discards captions
            // loaded earlier.
            this.xmlDictionary = new XmlDocument();

            // Get the data from the database where
            // param.multilang.screen = VideoPlus*
            // param.multilang.lang = myLanguage
            string sqlTxt = "select screen, field, caption, tip " +
                " from multilang " +
                "  where Screen like 'VideoPlus%' and Lang= \"" + (myLanguage ?? "").Replace("\"", "\"\"") + "\"" +
                " order by screen";
            // Any double quote inside the language is doubled so it stays inside the Access string
            // literal, and a null language becomes empty. Ordering by screen keeps each screen's
            // rows together, which lets the loop create one element per screen.
            DBCommand cmd = this.paramConnection.CreateCommand(sqlTxt);
            DBDataReader myReader = cmd.ExecuteReader();
            if (myReader != null)
            {
                // First create the param element
                XmlElement root = this.xmlDictionary.CreateElement("param");

                // Next create the multilang element
                XmlElement root1 = this.xmlDictionary.CreateElement("multilang");

                // Finally, append the param as the first child and multilang as its child
                this.xmlDictionary.AppendChild(root);
                root.AppendChild(root1);

                // Vars used in the loop
                string screen = "";
                // Holds the element for the current run of rows with the same screen; a new one is
                // created only when the screen value changes.
                XmlElement screenElement = null;
                try
                {
                    // Now iterate through the database and set the XML values
                    if (myReader.HasRows() == true)
                    {
                        DB.log.Debug("Reading through language captions");
                        while (myReader.Read() == true)
                        {
                            string newScreen = myReader.GetString(0);
                            string field = myReader.GetString(1);
                            string caption = myReader.GetString(2);
                            string tip = myReader.GetString(3);
                            if (newScreen != screen)
                            {
                                screen = newScreen;
                                // The screen value becomes an element name, so it must be a valid
                                // XML name; otherwise CreateElement throws, and the catch below
                                // shows a message and returns false.
                                screenElement = this.xmlDictionary.CreateElement(screen);
                                root1.AppendChild(screenElement);
                            }
                            // Each row becomes one f element with all four columns as attributes,
                            // e.g. the row (VideoPlus_MainForm, btnOk, OK, Confirm) gives <f
                            // screen="VideoPlus_MainForm" field="btnOk" caption="OK"
                            // tip="Confirm"/>.
                            XmlElement elementField = this.xmlDictionary.CreateElement("f");
                            XmlAttribute fieldAttr = this.xmlDictionary.CreateAttribute("screen");
                            fieldAttr.Value = newScreen;
                            elementField.Attributes.Append(fieldAttr);

                            fieldAttr = this.xmlDictionary.CreateAttribute("field");
                            fieldAttr.Value = field;
                            elementField.Attributes.Append(fieldAttr);

                            fieldAttr = this.xmlDictionary.CreateAttribute("caption");
                            fieldAttr.Value = caption;
                            elementField.Attributes.Append(fieldAttr);

                            fieldAttr = this.xmlDictionary.CreateAttribute("tip");
                            fieldAttr.Value = tip;
                            elementField.Attributes.Append(fieldAttr);

                            screenElement.AppendChild(elementField);
                        }
                    }
                    else
                    {
                        // Having no matching rows counts as failure, so Init returns false for a
                        // language with no VideoPlus captions.
                        MessageBox.Show("There are no captions defined for Video+ for the selected language:" + myLanguage);
                        return false;
                    }
                    myReader.Close();
                    return true;
                }
                catch (Exception e)
                {
                    MessageBox.Show("Languages::BuidXML::" + e.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Only the form's direct child controls are visited, not controls nested in containers.
        /// Text and tooltips change only when the lookup returns a non-empty value, so untranslated
        /// controls keep their existing text.
        /// </summary>
        public void TranslateForm(Control myForm)
        {
            // First translate all the controls on the form and their text
            // Loop through the controls of the form
            // for each control, if the caption is in the xml set the caption
            Control.ControlCollection myControls = myForm.Controls;

            string caption = "";
            System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
            string tip;
            foreach (Control formControl in myControls)
            {
                tip = "";
                caption = this.GetString(myForm, formControl.Name, ref tip);
                if (caption != "")
                {
                    formControl.Text = caption;
                }
                if (tip != "")
                {
                    toolTip1.SetToolTip(formControl, tip);
                }
            }

            // Finally, translate the form caption from the xml
            string myString = myForm.GetType().Name;
            // The form's own caption is a field named after its type, e.g. a form of type MainForm
            // is looked up as field MainForm under VideoPlus_MainForm.
            caption = this.GetString(myForm, myString);
            if (caption != "")
            {
                myForm.Text = caption;
            }
        }

        /// <summary>
        /// With no form, the lookup goes to a screen element named just VideoPlus.
        /// </summary>
        public string GetString(string label)
        {
            string tip = "";
            return this.GetString(null, label, ref tip);
        }

        public string GetString(Control myForm, string label)
        {
            string tip = "";
            return this.GetString(myForm, label, ref tip);
        }

        /// <summary>
        /// Returns the caption and writes the tip through ref only when a match is found; otherwise
        /// it returns "" and leaves the caller's tip unchanged.
        /// </summary>
        public string GetString(Control myForm, string label, ref string tip)
        {
            string formName;
            string nameMatch;
            string caption;
            
            if (myForm == null)
            {
                formName = "";
            }
            else
            {
                formName = "_" + myForm.GetType().Name;
            }
            try
            {
                nameMatch = "VideoPlus" + formName;

                // The label is pasted into the XPath as a quoted literal, so a label with an
                // apostrophe gives an invalid expression; that exception is caught and yields "".
                XmlNode foundNode = this.xmlDictionary.SelectSingleNode("/param/multilang/" + nameMatch + "/f[@field='" + label + "']");

                if (foundNode != null)
                {
                    // Both attributes are present on every f element, because BuildXML always
                    // writes all four.
                    caption = foundNode.Attributes["caption"].Value;
                    tip = foundNode.Attributes["tip"].Value;
                }
                else
                {
                    caption = "";
                }
            }
            catch (Exception)
            {
                caption = "";
            }
            return caption;
        }

        /// <summary>
        /// The local named caption actually receives the stored tip through the ref argument, and
        /// the returned caption is discarded.
        /// </summary>
        public void SetToolTip(Control myForm, Object myObject)
        {
            System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
            string caption = "";
            string type = "";
            // TabPages take the tip through their own ToolTipText; type stays empty, so the switch
            // below does nothing more for them.
            if (myObject is TabPage)
            {
                Control name = (Control)myObject;
                this.GetString(myForm, name.Name, ref caption);
                ((TabPage)myObject).ToolTipText = caption;
            }
            else
            {
                if (myObject is Control)
                {
                    type = "Control";
                } 
                else
                {
                    // Non-Control objects are matched by their full type name string. Only an
                    // object whose exact type is Telerik.WinControls.UI.RadMenuItem is handled;
                    // others fall to default unchanged.
                    type = myObject.GetType().ToString();
                }
            }

            switch (type)
            {
                case "Control":
                    System.Windows.Forms.Control myControl = (System.Windows.Forms.Control)myObject;
                    GetString(myForm, myControl.Name, ref caption);
                    if (caption != "")
                    {
                        toolTip1.SetToolTip(myControl, caption);
                        return;
                    }
                    break;
                case "Telerik.WinControls.UI.RadMenuItem":
                    RadItem myMenuItem = (RadItem)myObject;
                    GetString(myForm, myMenuItem.Name, ref caption);
                    if (caption != "")
                    {
                        myMenuItem.ToolTipText = caption;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
