/*
 * Singleton root object: Awake only runs the base singleton setup, and Start is empty.
 */
using UnityEngine;

namespace FenbeNia
{
    public class FrameworkRoot : PrinoToSingletonGameObject<FrameworkRoot>
    {
        protected override void Awake()
        {
            base.Awake();
        }

        public virtual void Start()
        {

        }
    }
}
