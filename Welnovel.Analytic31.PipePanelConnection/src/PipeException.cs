/*
 * Wraps a pipe failure together with a label, either free text or a command code named through
 * PanelPipeClient.Commands, and shows both in ToString.
 */
using System;
using System.Globalization;

namespace Welnovel.Analytic31.PipePanelConnection
{
    public class PipeException : Exception
    {
        /// <summary>
        /// The wrapped exception is kept only in this field and not passed to the base constructor,
        /// so it appears only in ToString and not through InnerException.
        /// </summary>
        private readonly Exception _exception;
        private readonly string _append;

        public PipeException(Exception ex, string append = null)
        {
            _exception = ex;
            _append = string.IsNullOrEmpty(append) ? string.Empty : append;
        }
        public PipeException(Exception ex, byte id)
        {
            _exception = ex;
            _append = PanelPipeClient.Commands.ContainsKey(id) ?
                string.Format("{0}({1})", PanelPipeClient.Commands[id], id)
                : id.ToString(CultureInfo.InvariantCulture);
        }
        public override string ToString()
        {
            try
            {
                // Produces "PIPE", the label, two spaces and the wrapped text. A null wrapped
                // exception throws here and ends in the fallback text.
                return string.Format("PIPE {0}  {1}", _append, _exception.ToString());
            }
            catch (Exception ex)
            {

                return "Uncknown PIPE Exception " + ex.ToString();
            }
        }
    }
}
