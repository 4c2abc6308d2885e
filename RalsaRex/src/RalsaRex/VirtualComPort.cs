/*
 * Wraps an ActiveX virtual serial port control in a hidden user control so callers can create,
 * attach to or delete a named port. PortName must be set first; IsOpen holds the last create or
 * attach result until a successful delete clears it.
 */
using System.Windows.Forms;

namespace RalsaRex
{
    public class VirtualComPort : UserControl
    {
        public string PortName;
        private AxVSPortLib.AxVSPortAx axVSPortAx1;
        private System.ComponentModel.IContainer components = null;

        public bool IsOpen
        {
            get;
            private set;
        }
        public AxVSPortLib.AxVSPortAx ComPort
        {
            get
            {
                return axVSPortAx1;
            }
        }
        /// <summary>
        /// Returns false without calling the control when PortName is null or a port is already
        /// open; without a created ActiveX handle it returns the unchanged, false IsOpen.
        /// </summary>
        public bool CreatePort()
        {
            if (this.PortName!=null && !this.IsOpen)
            {
                if (axVSPortAx1 != null && !axVSPortAx1.IsDisposed && axVSPortAx1.IsHandleCreated)
                    this.IsOpen = axVSPortAx1.CreatePort(PortName);
                return this.IsOpen;
            }
            return false;
        }

        /// <summary>
        /// Same guards as CreatePort, but connects to an existing port by name instead of creating
        /// one.
        /// </summary>
        public bool ReAttach()
        {
            if (this.PortName != null && !this.IsOpen)
            {
                if (axVSPortAx1 != null && !axVSPortAx1.IsDisposed && axVSPortAx1.IsHandleCreated)
                    this.IsOpen = axVSPortAx1.Attach(PortName);
                return this.IsOpen;
            }
            return false;
        }
        

        public bool Close()
        {
            bool r = false;
            if (axVSPortAx1 != null && !axVSPortAx1.IsDisposed && axVSPortAx1.IsHandleCreated)
                if (axVSPortAx1.IsCreated && IsOpen)
                    r = this.axVSPortAx1.Delete();
            // A failed or skipped delete leaves IsOpen unchanged; only success clears it.
            IsOpen = IsOpen && !r;
            return r;
        }

        public VirtualComPort()
        {
            this.IsOpen = false;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualComPort));
            this.axVSPortAx1 = new AxVSPortLib.AxVSPortAx();
            ((System.ComponentModel.ISupportInitialize)(this.axVSPortAx1)).BeginInit();
            this.SuspendLayout();
            // 
            // axVSPortAx1
            // 
            this.axVSPortAx1.Enabled = true;
            this.axVSPortAx1.Location = new System.Drawing.Point(4, 4);
            this.axVSPortAx1.Name = "axVSPortAx1";
            this.axVSPortAx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axVSPortAx1.OcxState")));
            this.axVSPortAx1.Size = new System.Drawing.Size(32, 32);
            this.axVSPortAx1.TabIndex = 0;
            this.axVSPortAx1.Visible = false;
            // 
            // VirtualComPort
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axVSPortAx1);
            this.Name = "VirtualComPort";
            this.Size = new System.Drawing.Size(40, 39);
            ((System.ComponentModel.ISupportInitialize)(this.axVSPortAx1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
