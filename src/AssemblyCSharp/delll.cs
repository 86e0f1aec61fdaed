/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class delll
    {

        public delll()
        {
        }
    }
}
