/*
 * Serializable list of attachment strings, each written as an XML element named A.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public class AttachmentList
	{
		[XmlElement("A")]
		public List<String> Attachment;
	}
}
