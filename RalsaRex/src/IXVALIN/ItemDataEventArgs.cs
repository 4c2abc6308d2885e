using System;

namespace IXVALIN
{
    /// <summary>
    /// An item's name and its value, e.g. button "TX" and "1".
    /// </summary>
    public class ItemDataEventArgs : EventArgs
    {
        public ItemDataEventArgs(string item, string data)
        {
            Item = item;
            Data = data;
        }

        public string Item { get; private set; }
        public string Data { get; private set; }
    }

    public delegate void ItemDataEventHandler(object sender, ItemDataEventArgs e);
}
