/*
 * Pairs a numeric source ID with its source text, in the same shape as PrinterStateEntity.
 */
using System;

namespace MIVOVEX.Entity
{
    [Serializable]
    public class TaskSourceEntity : BaseEntity
    {
        public int ID { get; set; }

        public string TaskSource { get; set; }
    }
}
