/*
 * Connects Windows IME messages for one window to the Started, Updated and Complete events. The
 * constructor hooks the window's HwndSource. Set-context and start-composition messages raise
 * Started, prepare a caret and place the candidate window. Composition messages report the
 * finished result string, or else the in-progress composition string. End-composition raises
 * Complete with null and destroys any caret that was created. Every IME query gets the input
 * context through IMEContext, which releases it when disposed.
 */
using Pro.Common.Collections;
using Pro.Common.Components;
using Pro.Common.Mathematics;
using Pro.Common.Win32;
using System;
using System.Text;
using System.Windows.Input;
using System.Windows.Interop;
using static Pro.Common.Win32.WindowsFunctions;
using LANG = Pro.Common.Win32.LANG;

namespace Pro.Text
{
    public class TextComposition : ITextComposition
    {
        /// <summary>
        /// This is called on each placement of the candidate window. Its result is multiplied by
        /// the monitor DPI divided by 96.
        /// </summary>
        private readonly Func<Vector2<double>> _getPosition;

        private readonly IntPtr _hwnd;
        /// <summary>
        /// This is true only while this class owns a system caret, so the caret is created once and
        /// destroyed once.
        /// </summary>
        private bool _systemCaret;

        private LANG _languageCodeId;

        public event Action Started;
        public event Action<string> Updated;
        public event Action<string> Complete;

        public TextComposition(Func<Vector2<double>> getPosition, IntPtr hwnd) {
            _getPosition = getPosition;
            _hwnd = hwnd;

            HwndSource.FromHwnd(_hwnd).AddHook(OnHook);
        }

        /// <summary>
        /// Focus is cleared and then given back to the window. Cancel uses this same sequence.
        /// </summary>
        public void SetFocus() {
            WindowsFunctions.SetFocus(IntPtr.Zero);

            WindowsFunctions.SetFocus(_hwnd);
        }
        public void Cancel() {
            SetFocus();
        }

        private void OnStarted() {
            Started?.Invoke();
        }
        private void OnUpdated(string text) {
            Updated?.Invoke(text);
        }
        private void OnComplete(string text) {
            Complete?.Invoke(text);
        }

        /// <summary>
        /// Handled messages return zero. For others, handled stays false, so WPF ignores the
        /// returned value and passes the message on.
        /// </summary>
        private IntPtr OnHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            handled = false;
            switch ((WM)msg) {
                case WM.WM_IME_SETCONTEXT:
                    // OnIMESetContext runs the default window procedure itself, so the message is
                    // marked handled here.
                    OnIMESetContext(hwnd, (uint)msg, wParam, lParam);
                    handled = true;
                    break;
                case WM.WM_IME_STARTCOMPOSITION:
                    OnStarted();
                    CreateImeWindow(hwnd);
                    MoveImeWindow(hwnd);
                    handled = true;
                    break;
                case WM.WM_IME_COMPOSITION:
                    // lParam carries the GCS flags that say which strings this message updated.
                    OnIMEComposition(hwnd, (uint)(int)lParam);
                    handled = true;
                    break;
                case WM.WM_IME_ENDCOMPOSITION:
                    OnIMEEndComposition();
                    handled = true;
                    break;
            }
            if (!handled) {
                return new IntPtr(1);
            }
            return IntPtr.Zero;
        }
        private void OnIMEComposition(IntPtr hwnd, uint lParam) {
            using (IMEContext context = new IMEContext(hwnd)) {
                // The result is checked first, so a message with both flags reports only the
                // result. When neither string can be read, the composition is cancelled.
                if (tryGetStringFor(GCS.GCS_RESULTSTR, out string result)) {
                    OnComplete(result);
                } else if (tryGetStringFor(GCS.GCS_COMPSTR, out string composition)) {
                    OnUpdated(composition);
                } else {
                    Cancel();
                }

                bool tryGetStringFor(GCS param, out string text) {
                    text = string.Empty;
                    if (!IsParam(lParam, (uint)param)) {
                        return false;
                    }

                    // The first call passes a null buffer and gets the required size in bytes.
                    // Because size is unsigned, the check only rejects zero. The second call fills
                    // the buffer, which is then decoded as UTF-16.
                    uint size = ImmGetCompositionString(context.Context, param, null, 0);
                    if (size <= 0) {
                        return false;
                    }

                    byte[] bytes = new byte[size];
                    ImmGetCompositionString(context.Context, param, bytes, size);
                    text = Encoding.Unicode.GetString(bytes);
                    return true;
                }
            }
        }
        private static bool IsParam(uint lParam, uint param) {
            // Every bit in param must be set in lParam.
            return (lParam & param) == param;
        }
        private void OnIMEEndComposition() {
            OnComplete(null);
            DestroyImeWindow();
        }
        private void OnIMESetContext(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam) {
            OnStarted();
            // Bit 31 of lParam is cleared before default processing runs.
            WindowsFunctions.DefWindowProc(hwnd, msg, wParam, new IntPtr(lParam.ToInt64() & 0x7FFFFFFFL));
            CreateImeWindow(hwnd);
            MoveImeWindow(hwnd);
        }

        private void CreateImeWindow(IntPtr hwnd) {
            // The low 10 bits of the keyboard layout id hold the primary language id.
            _languageCodeId = (LANG)(InputLanguageManager.Current.CurrentInputLanguage.KeyboardLayoutId & 0x03ff);
            if (_languageCodeId.IsAnyOf(LANG.LANG_JAPANESE, LANG.LANG_CHINESE)) {
                if (!_systemCaret) {
                    // The result of CreateCaret is stored, so if creation fails the flag stays
                    // false and the next call tries again.
                    _systemCaret = CreateCaret(hwnd, IntPtr.Zero, 1, 1);
                }
            }
        }
        private void MoveImeWindow(IntPtr hwnd) {
            using (IMEContext context = new IMEContext(hwnd)) {
                GetDpiForMonitor(MonitorFromWindow(hwnd, MONITOR.MONITOR_DEFAULTTOPRIMARY), MDT.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
                // At 144 DPI the scale is 1.5, so a position of (100, 40) becomes (150, 60) before
                // it is cast to int.
                Vector2<double> dpiScalar = new Vector2<double>(dpiX, dpiY) / 96.0;

                var position = _getPosition().ComponentwiseProduct(dpiScalar).Cast<int>();

                // The first call sets the candidate window position. The owned caret, if any, is
                // moved to the same point.
                CANDIDATEFORM candidate = new CANDIDATEFORM(0, CFS.CFS_CANDIDATEPOS, (POINT)position, new RECT());
                WindowsFunctions.ImmSetCandidateWindow(context.Context, ref candidate);

                if (_systemCaret) {
                    WindowsFunctions.SetCaretPos(position.X, position.Y);
                }

                if (_languageCodeId == LANG.LANG_KOREAN) {
                    // For Korean, the point used for the exclusion form is moved one pixel down.
                    position.Y += 1;
                }

                // The excluded rectangle has zero width and is one pixel tall, starting at the
                // position.
                candidate = new CANDIDATEFORM(0, CFS.CFS_EXCLUDE, (POINT)position, new RECT {
                    Left = position.X,
                    Top = position.Y,
                    Right = position.X,
                    Bottom = position.Y + 1
                });
                WindowsFunctions.ImmSetCandidateWindow(context.Context, ref candidate);
            }
        }
        private void DestroyImeWindow() {
            if (_systemCaret) {
                DestroyCaret();
                _systemCaret = false;
            }
        }

        private class IMEContext : DisposableBase
        {
            private readonly IntPtr _hwnd;

            public IntPtr Context { get; }

            public IMEContext(IntPtr hwnd) {
                // The window handle is kept because it is needed again to release the context in
                // OnDispose.
                Context = ImmGetContext(_hwnd = hwnd);
            }

            protected override void OnDispose(bool disposeObjects) {
                WindowsFunctions.ImmReleaseContext(_hwnd, Context);
            }
        }
    }
}
