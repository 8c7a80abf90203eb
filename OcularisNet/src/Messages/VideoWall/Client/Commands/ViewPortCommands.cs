/*
 * Commands aimed at one view port of a monitor; most add no fields, so the type alone carries the
 * meaning.
 */
using System;

namespace OcularisNet.Messages.VideoWall.Client.Commands
{
	[Serializable]
    public class ViewPortCommand : MonitorCommand
    {
        public int _viewPortId;
    }

	[Serializable]
    public class Next : ViewPortCommand
    {
    }

	[Serializable]
    public class Previous : ViewPortCommand 
    {
    }

	[Serializable]
    public class Live : ViewPortCommand
    {
    }

	[Serializable]
    public class Pause : ViewPortCommand
    {
    }

	[Serializable]
    public class SetZoom : ViewPortCommand
    {
        /// <summary>
        /// Two float coordinate pairs; nothing here constrains their range or order.
        /// </summary>
        public float _x;
        public float _y;
        public float _x2;
        public float _y2;
    }

	[Serializable]
    public class Playback : ViewPortCommand
    {
        /// <summary>
        /// Direction values are -1 and 1; a new Playback defaults to Forward with _multiplier 0.
        /// </summary>
        public enum Directions
        {
            Back = -1,
            Forward = 1
        }
        public Directions _direction = Directions.Forward;
        public int _multiplier;
    }

	[Serializable]
    public class NextSequence : ViewPortCommand{}

	[Serializable]
    public class PreviousSequence : ViewPortCommand { } 
}
