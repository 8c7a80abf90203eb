/*
 * Serializable value object describing an external command line: a command, its arguments and a
 * flag saying whether to run it, with value equality over all three.
 */
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class ExternalProgram
    {
        public string Args = "";
        public string Cmd = "";

        public bool DoExecute;

        public ExternalProgram() : this(false, "", "")
        {
        }

        /// <summary>
        /// Giving a command implies it should run, so DoExecute is true here and in the two-string
        /// constructor.
        /// </summary>
        public ExternalProgram(string cmd) : this(true, cmd, "")
        {
        }

        public ExternalProgram(string cmd, string args) : this(true, cmd, args)
        {
        }

        public ExternalProgram(bool doExecute, string cmd, string args)
        {
            DoExecute = doExecute;
            Cmd = cmd;
            Args = args;
        }

        public override bool Equals(object obj)
        {
            var oSP = obj as ExternalProgram;
            if (oSP == null)
            {
                return false;
            }
            // XOR is true exactly when the two flags differ.
            if (DoExecute ^ oSP.DoExecute)
            {
                return false;
            }
            if (!Cmd.Equals(oSP.Cmd) || !Args.Equals(oSP.Args))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // DoExecute is left out, which stays consistent with Equals; distinct pairs such as
            // ("ab","c") and ("a","bc") share a hash but compare unequal.
            return (Cmd + Args).GetHashCode();
        }

        public override string ToString()
        {
            return "ExternalProgram [ " + DoExecute.ToString() + " / " + Cmd + " / " + Args + " ]";
        }
    }
}
