using System;

namespace Norvedex.Macro.API.Enums
{
    /// <summary>
    /// StatusBit Enum
    /// </summary>
    public enum StatusBit
    {
        /// <summary>
        /// vfEmpty
        /// </summary>
        Empty = 0X100000,

        /// <summary>
        /// vfDefaultEntry
        /// </summary>
        DefaultValue = 0X1000000,

        /// <summary>
        /// vfConfidential
        /// </summary>
        Confidential = 0X80
        
    }
}
