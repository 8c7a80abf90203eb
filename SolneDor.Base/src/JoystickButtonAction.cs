/*
 * Base joystick button action; the XmlInclude list lets XmlSerializer write and read each listed
 * subclass through a field of this base type.
 */
using System;
using System.Xml.Serialization;
using SolneDor.TextResources;

namespace SolneDor.Base
{
    [Serializable]
    [XmlInclude(typeof(ChangeModeAction))]
    [XmlInclude(typeof(ShowEntityAction))]
    [XmlInclude(typeof(ShowCameraAction))]
    [XmlInclude(typeof(SolneDorButtonAction))]
    [XmlInclude(typeof(PreSetAction))]
    [XmlInclude(typeof(GridObjectSelectAction))]
    [XmlInclude(typeof(GridObjectSelectFormAction))]
    [XmlInclude(typeof(GridObjectShowInFocusTile))]
    public class JoystickButtonAction
    {
        // category
        public JoystickButtonActionCategory Category;
        // type
        public JoystickButtonActionType Type;
        // button down/up
        public bool ButtonDown;

        /// <summary>
        /// Looks up the key "JoystickActionCategory" plus the enum name, such as
        /// "JoystickActionCategoryGridObject"; ResourceManager returns null when the key is absent.
        /// </summary>
        public static string GetCategoryName(JoystickButtonActionCategory c)
        {
            return Resource1.ResourceManager.GetString("JoystickActionCategory" + c);
        }

        /// <summary>
        /// Uses a different key prefix than the category lookup.
        /// </summary>
        public static string GetTypeName(JoystickButtonActionType t)
        {
            return Resource1.ResourceManager.GetString("JoystickButtonActionType" + t);
        }
        public override string ToString()
        {
            return GetType().Name + " " + GetCategoryName(Category) + " " + GetTypeName(Type);
        }
    }
}
