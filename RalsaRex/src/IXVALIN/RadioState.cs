using System;
using System.Collections.Concurrent;

namespace IXVALIN
{
    /// <summary>
    /// What the station last reported of its radio. The lists are comma-separated names; every
    /// name of a list has an entry in its dictionary. Read from several threads.
    /// </summary>
    public class RadioState
    {
        public string radio = "";
        public string frequency = "";
        public string frequencyb = "";
        public string band = "";
        public string smeter = "";
        public string smeterb = "";
        public string buttons = "";
        public string dropdowns = "";
        public string sliders = "";
        public string messages = "";
        public string statuses = "";

        public ConcurrentDictionary<string, string> button = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> dropdown = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> slider = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> message = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, string> status = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Dropdown name -> its options (csv).
        /// </summary>
        public ConcurrentDictionary<string, string> list = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Slider name -> "min,max".
        /// </summary>
        public ConcurrentDictionary<string, string> range = new ConcurrentDictionary<string, string>();

        public bool HasButton(string name)
        {
            return button.ContainsKey(name);
        }

        public bool HasDropdown(string name)
        {
            return dropdown.ContainsKey(name);
        }

        public bool HasDropdownItem(string name, string item)
        {
            string options;
            return list.TryGetValue(name, out options) && CommaSeparatedValues.Contains(options, item);
        }

        public bool HasSlider(string name)
        {
            return slider.ContainsKey(name);
        }

        /// <summary>
        /// True for a number inside the slider's range.
        /// </summary>
        public bool HasSliderValue(string name, string value)
        {
            string minMax;
            if (!range.TryGetValue(name, out minMax) || !Numeric.IsNumeric(value))
                return false;
            double v = Numeric.ToDouble(value);
            return v >= Numeric.ToDouble(CommaSeparatedValues.ElementAt(minMax, 0)) && v <= Numeric.ToDouble(CommaSeparatedValues.ElementAt(minMax, 1));
        }

        /// <summary>
        /// Zero-based position of value in the dropdown's options, -1 when absent.
        /// </summary>
        public int GetKeyByDropdownList(string name, string value)
        {
            string options;
            if (!list.TryGetValue(name, out options))
                return -1;
            return Array.IndexOf(CommaSeparatedValues.Split(options), value);
        }

        internal static string Get(ConcurrentDictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// Gives every name of a new list an entry before the list itself is set.
        /// </summary>
        internal static string SetNames(ConcurrentDictionary<string, string> values, string csv, string initial)
        {
            foreach (string name in CommaSeparatedValues.Split(csv))
                values.TryAdd(name, initial);
            return csv;
        }
    }
}
