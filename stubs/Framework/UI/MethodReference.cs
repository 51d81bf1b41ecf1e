// Replacement for the maker's UI toolkit: a method named on a target object, as a button's receiver.
using UnityEngine;

namespace Instantiator
{
    public class MethodReference
    {
        public GameObject Target { get; set; }

        public string MethodName { get; set; }

        public MethodReference()
        {
        }

        public MethodReference(GameObject target, string methodName)
        {
            Target = target;
            MethodName = methodName;
        }
    }
}
