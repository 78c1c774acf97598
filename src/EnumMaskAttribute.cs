using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Marks an enum field to be edited as a bit mask; its inspector drawer is editor-only.
    /// </summary>
    public class EnumMaskAttribute : PropertyAttribute
    {
    }
}
