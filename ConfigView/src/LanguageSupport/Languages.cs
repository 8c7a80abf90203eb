/*
 * Loads captions and tooltips for one language from the multilang table of an Access param
 * database into an in-memory XML tree, keeping only screens whose names start with VideoPlus, then
 * relabels WinForms and Telerik controls from it. The database is read once: Init opens it,
 * BuildXML fills xmlDictionary and Init closes it, so every lookup depends on Init having run.
 * Lookups go by the form's type name and the control's Name. A missing entry yields an empty
 * string, which leaves the control's text unchanged.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Xml;
using Database;
using Telerik.WinControls.UI;


namespace LanguageSupport
{
	public class Languages
	{
		DB paramConnection;
		XmlDocument xmlDictionary;
		string language = "";
		/// <summary>
		/// Creates an Access DB with no manager, so Connect tries only the param file and never
		/// switches sources.
		/// </summary>
		public Languages(string Am5Path, string myLanguage)
		{
			paramConnection = new DB(DatabaseType.Access);

			paramConnection.AccessDatabaseDirPath = Am5Path;
			paramConnection.DatabaseName = "\\param";
			language = myLanguage;
		}
		/// <summary>
		/// Leaves the connection and the dictionary null; GetString then returns an empty string
		/// through its catch.
		/// </summary>
		public Languages()
		{

		}

		public bool Init()
		{
			paramConnection.Init();
			paramConnection.Connect();
			if (!paramConnection.Connected)
			{
				MessageBox.Show("Cannot reach the Param.mdb file");
				return false;
			}
			DB.log.Debug("After Connecting to param\n");

			if (!BuildXML(language))
			{
				return false;
			}
			paramConnection.Close();
			return true;
		}

		private bool BuildXML(string myLanguage)
		{
			xmlDictionary = new XmlDocument();

			String strSelect = @"select screen, field, caption, tip  from multilang   where Screen like 'VideoPlus%' and Lang= ? order by screen";
			DBCommand tempCommand = paramConnection.CreateCommand(strSelect);
			// OLE DB binds by position, so this value fills the single ? in the query and the name
			// is not used.
			tempCommand.AddValue("@Lang", myLanguage);

			DBDataReader XMLReader = tempCommand.ExecuteReader();

			if (XMLReader != null)
			{
				XmlElement r = xmlDictionary.CreateElement("param");
				XmlElement ml = xmlDictionary.CreateElement("multilang");
				xmlDictionary.AppendChild(r);
				r.AppendChild(ml);
				string currentScreen = "";
				XmlElement el = null;
				try
				{
					if (XMLReader.HasRows())
					{
						DB.log.Debug("Reading through language captions");

						while (XMLReader.Read())
						{

							string screen = XMLReader.GetString(0);
							string field = XMLReader.GetString(1);
							string caption = XMLReader.GetString(2);
							string tip = XMLReader.GetString(3);

							// Rows arrive ordered by screen, so a new element is created only when
							// the screen value changes. That value becomes the element name and
							// must be a valid XML name, or CreateElement throws into the catch
							// below.
							if (screen != currentScreen)
							{
								currentScreen = screen;
								el = xmlDictionary.CreateElement(currentScreen);
								ml.AppendChild(el);
							}

							XmlElement f = xmlDictionary.CreateElement("f");
							XmlAttribute e = xmlDictionary.CreateAttribute("screen");
							e.Value = screen;
							f.Attributes.Append(e);

							e = xmlDictionary.CreateAttribute("field");
							e.Value = field;
							f.Attributes.Append(e);

							e = xmlDictionary.CreateAttribute("caption");
							e.Value = caption;
							f.Attributes.Append(e);


							e = xmlDictionary.CreateAttribute("tip");
							e.Value = tip;
							f.Attributes.Append(e);

							el.AppendChild(f);

						}
					}
					else
					{
						MessageBox.Show("There are no captions defined for Video+ for the selected language:" + myLanguage);
						return false;
					}
					XMLReader.Close();
					return true;
				}
				catch (Exception ex)
				{
					MessageBox.Show("Languages::BuidXML::" + ex.Message);
					return false;
				}
			}
			else
			{
				return false;
			}

		}

		public void Initialize()
		{}
		/// <summary>
		/// Only the form's direct child controls are visited, so controls inside panels or tab
		/// pages keep their text; a new ToolTip is created for each call.
		/// </summary>
		public void TranslateForm(Control myForm)
		{

			Control.ControlCollection cc = myForm.Controls;

			string text = "";


			ToolTip tp = new ToolTip();
			foreach (Control c in cc)
			{
				string tip = "";
				text = GetString(myForm, c.Name, ref tip);
				if (text != "")
				{
					c.Text = text;

				}
				if (tip != "")
				{
					tp.SetToolTip(c, tip);
				}
			}

			//set the form itself after it has to be done before return or else
			string fName = myForm.GetType().Name;
			text = GetString(myForm, fName);
			if (text != "")
			{
				myForm.Text = text;

			}


		}


		public string GetString(string label)
		{

			string dummyTip = "";
			return GetString(null, label, ref dummyTip);
		}
		public string GetString(Control myForm, string label)
		{

			string dummyTip = "";
			return GetString(myForm, label, ref dummyTip);
		}
		public string GetString(Control myForm, string label, ref string tip)
		{
			string propertyString;
			string sCaption = "";
			if (myForm != null)
			{
				propertyString = "_" + myForm.GetType().Name;
			}
			else
			{
				propertyString = "";
			}
			try
			{

				string screen = "VideoPlus" + propertyString;
				XmlNode newXML = xmlDictionary.SelectSingleNode(("/param/multilang/" + screen + "/f[@field='" + label + "']"));
				if (newXML != null)
				{
					sCaption = newXML.Attributes["caption"].Value;
					tip = newXML.Attributes["tip"].Value;
				}
				else
				{
					sCaption = "";

				}

			}
			catch (Exception ex)
			{

				sCaption = "";
			}

			return sCaption;








		}
		/// <summary>
		/// TabPages put the tip in their own ToolTipText and leave objectType empty, so the switch
		/// matches nothing. Other controls get a new ToolTip when a tip exists. Menu items match
		/// only by their exact runtime type name, so subclasses of RadMenuItem are skipped.
		/// </summary>
		public void SetToolTip(Control myForm, Object myObject)
		{
			ToolTip toolTip1 = new ToolTip();

			string tip = "";
			string objectType = "";
			if (myObject is TabPage)
			{
				Control element = myObject as Control;//it's safe either way
				GetString(myForm, element.Name, ref tip);
				((TabPage)myObject).ToolTipText = tip;


			}
			else if (myObject is Control)
			{
				objectType = "Control";
			}
			else
			{
				objectType = myObject.GetType().ToString();
			}
			switch (objectType)
			{
				case "Control":
					Control element = myObject as Control;
					GetString(myForm, element.Name, ref tip);
					if (tip != "")
					{
						toolTip1.SetToolTip(element, tip);
					}
					break;
				case "Telerik.WinControls.UI.RadMenuItem":
					Telerik.WinControls.RadItem element1 = myObject as Telerik.WinControls.RadItem;
                    GetString(myForm, element1.Name, ref tip);
					if (tip != "")
					{
                        element1.ToolTipText = tip;
					}

					break;


			}




		}
	}
}
