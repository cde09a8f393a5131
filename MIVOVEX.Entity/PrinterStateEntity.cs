/*
 * Pairs a numeric printer-state ID with its display text, as a cloneable BaseEntity.
 */
using System;

namespace MIVOVEX.Entity
{
    [Serializable]
    public class PrinterStateEntity:BaseEntity
    {
        public int ID { get; set; }

        public string PrinterState { get; set; }
    }
}
