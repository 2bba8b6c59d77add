/*
 * DeviceEventArgs carries a Direct3D device and its back-buffer description to handlers;
 * GraphicsWindow hands each window message to Framework.WindowsProcedure before default
 * processing.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using D3D=Microsoft.DirectX.Direct3D;

namespace Microsoft.Samples.DirectX.UtilityToolkit {
    public class DeviceEventArgs : EventArgs {
        public Device Device; /**< The Direct3D device */
        public SurfaceDescription BackBufferDescription;

        public DeviceEventArgs( Device d, SurfaceDescription desc ) {
            Device=d; BackBufferDescription = desc; }
    }

    public class GraphicsWindow : Form {
        private Framework frame;

        public GraphicsWindow( Framework f ) {
            frame=f; MinimumSize = Framework.MinWindowSize; }

        protected override void WndProc( ref Message m ) {
            // The framework handles the message first, then the form.
            frame.WindowsProcedure( ref m ); base.WndProc( ref m ); }
    }
}
