/*
 * Wraps a map from region index to a per-region map of Controls values to UI elements, and hands
 * back one region's inner map.
 */
using System.Collections.Generic;
using System.Windows;

namespace Ixtelin.Synapse3.ElsaControls
{
    class ControlDictionary
    {
        private readonly Dictionary<int, Dictionary<Controls, FrameworkElement>> _controlDictionary;

        public ControlDictionary(Dictionary<int, Dictionary<Controls, FrameworkElement>> controlDictionary)
        {
            _controlDictionary = controlDictionary;
        }

        public Dictionary<Controls, FrameworkElement> GetControlDictionary(int regionIndex)
        {
            // Throws KeyNotFoundException when regionIndex is not a key; the same inner dictionary
            // object is returned, so changes through it affect this map.
            return _controlDictionary[regionIndex];
        }
    }
}
