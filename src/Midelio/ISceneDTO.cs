/*
 * Serializable data holder that carries a single scene name.
 */
using System;

namespace Midelio
{
    [Serializable]
    public class ISceneDTO
    {
        public string SceneName;
    }

}
