using System;
using System.Collections.Generic;

namespace Hackwork
{
    /// <summary>
    /// Calls the registered renderers, which draw into their own render targets, before the back
    /// buffer is cleared for the frame.
    /// </summary>
    public class TextureRenderManager
    {
        private readonly List<Action> mRenderers = new List<Action>();

        public void AddRenderer(Action renderer)
        {
            mRenderers.Add(renderer);
        }

        public void RemoveRenderer(Action renderer)
        {
            mRenderers.Remove(renderer);
        }

        /// <summary>
        /// Calls every registered renderer once.
        /// </summary>
        public void Draw()
        {
            foreach (Action renderer in mRenderers)
            {
                renderer();
            }
        }
    }
}
