using System;

namespace IXVALIN
{
    /// <summary>
    /// A radio as the K3 emulation sees it: its state, its change events and its setters.
    /// </summary>
    public interface IRadio
    {
        event ItemDataEventHandler Frequency;
        event ItemDataEventHandler FrequencyB;
        event ItemDataEventHandler Smeter;
        event ItemDataEventHandler Buttons;
        event ItemDataEventHandler Button;
        event ItemDataEventHandler Dropdown;
        event ItemDataEventHandler Slider;

        RadioState RadioState { get; }

        string GetFrequency();
        string GetFrequencyB();
        /// <summary>
        /// "label,value,max".
        /// </summary>
        string GetSmeter();
        string GetSmeterB();
        /// <summary>
        /// The band in metres, e.g. "20".
        /// </summary>
        string GetBand();
        string GetButton(string name);
        string GetDropdown(string name);
        string GetSlider(string name);

        void SetFrequency(string hz);
        void SetFrequencyB(string hz);
        void SetButton(string name, string value);
        void SetDropdown(string name, string value);
        void SetSlider(string name, string value);
        void SetMessage(string name, string text);
    }
}
