/*
 * Carries a video source definition, one string, as a GObject with that string at child 0;
 * FromGObject reads it back into CameraDefinition.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetVideoSourceDefinitionRsp : SrpcResponseObject
    {
        /// <summary>
        /// Empty after the parameterless constructor; FromGObject replaces it with the decoded
        /// string.
        /// </summary>
        public string CameraDefinition;


        public static GenericDVRGetVideoSourceDefinitionRsp FromGObject(GObject obj)
        {
            var resultXml = obj.GetChildAt(0);

            return new GenericDVRGetVideoSourceDefinitionRsp
            {
                CameraDefinition = resultXml.AsString
            };
        }

        public GenericDVRGetVideoSourceDefinitionRsp()
        {
            Name = GenericDVRGetVideoSourceDefinition;
            CameraDefinition = String.Empty;
        }

        public GenericDVRGetVideoSourceDefinitionRsp(string deviceDefinition)
        {
            Name = GenericDVRGetVideoSourceDefinition;
            CameraDefinition = deviceDefinition;
        }

        public override string ToString()
        {
            // The text labels the value "DeviceDefinition", not CameraDefinition, so log searches
            // should use that label.
            return $"{nameof(GenericDVRGetVideoSourceDefinitionRsp)} with DeviceDefinition: {CameraDefinition}";
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(CameraDefinition));
            return rsp;
        }
    }
}
