/*
 * A serializable wrapper whose ArrayList items are XML-serialized as MdbContent elements.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.DataAccess
{
    [Serializable]
    public class ContentsArray
    {
        [XmlElement(typeof(MdbContent))]
        public ArrayList Content = new ArrayList();
    }
}
