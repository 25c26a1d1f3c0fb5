/*
 * Filters Windows Forms messages before they are dispatched. When Enabled, each
 * WM_WINDOWPOSCHANGING or WM_WINDOWPOSCHANGED message is reported to OnRecebeuEvento subscribers
 * as a short text holding its wParam, and every message is still passed on. RefrescaTela
 * separately sends a WM_PAINT message to a given window handle.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Brarerix.Comunicador
{
    [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    internal class FiltroMensagensWin : IMessageFilter
    {
        const int WM_MOVE = 0x0003;
        const int WM_MOVING = 0x216;
        const int WM_PAINT = 0x000F;
        const int WM_KEYDOWN = 0x0100;
        const int WM_MOUSEMOVE = 0x0200;
        const int WM_WINDOWPOSCHANGING = 0x0046;
        const int WM_WINDOWPOSCHANGED = 0x0047;
        const int MK_LBUTTON = 0x0001;

        [DllImport("user32.dll")]
        public static extern int SendMessage(
                          int hWnd,      // handle to destination window
                          uint Msg,       // message
                          int wParam,  // first message parameter
                          int lParam   // second message parameter
        );

        private RecebeuEventoDelegate recebeuEventoDelegate;
        /// <summary>
        /// Defaults to false, so the filter reports nothing until Enabled is set.
        /// </summary>
        private bool enabled;

        public event RecebeuEventoDelegate OnRecebeuEvento
        {
            // Lock-free subscription: the combined delegate is published only if the field still
            // holds the value it was built from, otherwise the loop rebuilds it from the current
            // value, so concurrent add and remove calls never lose a subscriber.
            add
            {
                RecebeuEventoDelegate preValue;
                RecebeuEventoDelegate posValue;

                do
                {
                    preValue = this.recebeuEventoDelegate;
                    posValue = (RecebeuEventoDelegate)Delegate.Combine(preValue, value);

                } while (
                    (RecebeuEventoDelegate)System.Threading.Interlocked.CompareExchange(
                        ref this.recebeuEventoDelegate, posValue, preValue)
                    !=
                    preValue);
            }
            remove
            {
                RecebeuEventoDelegate preValue;
                RecebeuEventoDelegate posValue;

                do
                {
                    preValue = this.recebeuEventoDelegate;
                    posValue = (RecebeuEventoDelegate)Delegate.Remove(preValue, value);

                } while (
                    (RecebeuEventoDelegate)System.Threading.Interlocked.CompareExchange(
                        ref this.recebeuEventoDelegate, posValue, preValue)
                    !=
                    preValue);
            }
        }

        #region IMessageFilter Members

        public bool Enabled { get { return enabled; } set { enabled = value; } }

        /// <summary>
        /// Function that receives all the message events
        /// </summary>
        /// <param name="m">Object Windows Message </param>
        /// <returns>Returns true the message is handled else false</returns>
        public bool PreFilterMessage(ref Message m)
        {
            // Every path returns false, so each message continues to its window and the filter
            // only observes.
            if (!enabled)
                return false;

            if (m.Msg == WM_WINDOWPOSCHANGING)
            {
                // A wParam of 5 is reported as "w: 5"; the changed message uses the prefix "w1: "
                // instead.
                recebeuEventoDelegate(string.Format("w: {0}", m.WParam.ToInt32()));
                return false;
            }
            else if (m.Msg == WM_WINDOWPOSCHANGED)
            {
                recebeuEventoDelegate(string.Format("w1: {0}", m.WParam.ToInt32()));
                return false;
            }
            return false;
        }

        #endregion

        public void RefrescaTela(IntPtr handle)
        {
            // SendMessage is synchronous, so this returns only after the window procedure has
            // handled the WM_PAINT message.
            SendMessage((int)handle, WM_PAINT, 0, 0);
        }
    }
}
