/*
 * Parses a size string such as "640x480" into width 640 and height 480; ToString prints "640 x
 * 480". A string without 'x' throws.
 */
using System;

namespace VAPIXDriver
{
    public class Resolution
    {
        public int Width;
        public int Height;

        public Resolution(String res)
        {
            String[] parts = res.Split(new char[] { 'x' });
            Width = int.Parse(parts[0]);
            Height = int.Parse(parts[1]);
        }

        public override string ToString()
        {
            return Width.ToString() + " x " + Height.ToString();
        }
    }
}
