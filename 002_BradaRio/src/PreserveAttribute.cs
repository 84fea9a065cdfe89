/*
 * Attribute usable on any target, with AllMembers and Conditional flags set by the two-argument
 * constructor and left false by the parameterless one.
 */
using System;

namespace BradaRio
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute(bool allMembers, bool conditional)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }

        public PreserveAttribute() { }

        public bool AllMembers;
        public bool Conditional;
    }
}
