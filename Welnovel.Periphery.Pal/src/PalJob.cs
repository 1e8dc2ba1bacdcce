/*
 * A job to run on the PAL, with a method name and method object, a vial address, and the parameter
 * list that the check helper searches by key.
 */
using System.Collections.Generic;

namespace Welnovel.Periphery.Pal
{
    public class PalJob : IPalJob
    {
        public string xNS { get; set; }

        public string MethodName { get; set; }

        public PalVialAdress VialAdress { get; set; }

        public List<PalMethodParameter> Parameters {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
            }
        }
        public IPalMethod Method { get; set; }

        /// <summary>
        /// Starts empty, so Parameters is not null until a caller replaces it.
        /// </summary>
        List<PalMethodParameter> _parameters = new List<PalMethodParameter>();
    }
}
