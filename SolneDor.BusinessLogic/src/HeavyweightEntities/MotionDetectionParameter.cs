using System;
using System.Collections;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public class MotionDetectionParameter
    {
        private static int DEFAULTLINES = 12;
        private static int DEFAULTCOLUMNS = 16;

        private static int DEFAULTSENSIBILITY = 50000;

        public MotionDetectionParameter() : this(1)
        {
        }

        public MotionDetectionParameter(int inputNumber) : this(inputNumber, DEFAULTLINES, DEFAULTCOLUMNS, DEFAULTSENSIBILITY)
        {
        }

        public int InputNumber;

        public int Lines;

        public int Columns;

        public int Sensibility;

        public long DeadTime = 60000;

        public bool AlreadyInDB;

        [XmlArray("ArmedArea")]
        [XmlArrayItem("Area", typeof(MotionDetectionArea))]
        public ArrayList ArmedArea = new ArrayList();

        public MotionDetectionParameter(int inputNumber, int lines, int columns, int sensibility)
        {
            InputNumber = inputNumber;
            Lines = lines;
            Columns = columns;
            Sensibility = sensibility;
        }
    }
}
