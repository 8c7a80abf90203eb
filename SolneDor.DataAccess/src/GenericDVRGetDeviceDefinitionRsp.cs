/*
 * Carries the device definition reply, a single string, as a GObject with that string at child 0;
 * FromGObject and ToGObject mirror each other.
 */
using System;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public class GenericDVRGetDeviceDefinitionRsp : SrpcResponseObject
    {
        /// <summary>
        /// Holds an empty string after the parameterless constructor; FromGObject replaces it with
        /// the decoded child.
        /// </summary>
        public string DeviceDefinition;


        public static GenericDVRGetDeviceDefinitionRsp FromGObject(GObject obj)
        {
            var resultXml = obj.GetChildAt(0);

            return new GenericDVRGetDeviceDefinitionRsp
            {
                DeviceDefinition = resultXml.AsString
            };
        }

        public GenericDVRGetDeviceDefinitionRsp()
        {
            Name = GenericDVRGetDeviceDefinition;
            DeviceDefinition = String.Empty;
        }

        public GenericDVRGetDeviceDefinitionRsp(string deviceDefinition)
        {
            Name = GenericDVRGetDeviceDefinition;
            DeviceDefinition = deviceDefinition;
        }

        public override string ToString()
        {
            // Prints the whole definition string, so the result grows with the definition's
            // length.
            return $"{nameof(GenericDVRGetDeviceDefinitionRsp)} with {nameof(DeviceDefinition)}: {DeviceDefinition}";
        }

        public override GObject ToGObject()
        {
            var rsp = new GObject(GObject.TYPE.T_DEFAULT, Name);
            rsp.AddChild(new GObject(DeviceDefinition));
            return rsp;
        }
    }

}
