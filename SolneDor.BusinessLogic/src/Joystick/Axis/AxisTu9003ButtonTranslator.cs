namespace SolneDor.BusinessLogic.Joystick.Axis
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// From an application point of view, it makes sense to translate the buttons to form a continuous button layout.
    /// This avoids gaps in the configuration GUI.
    /// </summary>
    internal class AxisTu9003ButtonTranslator
    {
        private static readonly IReadOnlyDictionary<int, int> Translation = new ReadOnlyDictionary<int, int>(new Dictionary<int, int>()
        {
            [24] = 14,
            [25] = 15,
            [28] = 16,
            [29] = 24,
            [30] = 25
        });

        internal int Translate(int nativeButtonId)
        {
            if (!Translation.TryGetValue(nativeButtonId, out int id))
            {
                return nativeButtonId;
            }

            return id;
        }
    }
}
