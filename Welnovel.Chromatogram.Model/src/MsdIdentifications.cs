/*
 * Observable list of MsdIdentification items, with owner tracking inherited from Items.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    [Serializable]
    [DataContract]
    public class MsdIdentifications : Items<MsdIdentification>
    {                   
    }
}
