/*
 * A generic MonoBehaviour base that stores the instance of T that ran Awake most recently.
 * Instance logs an error when none is set. Subclasses that override Awake must call base.Awake.
 */
using UnityEngine;

namespace Midelio
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get
            {
                if (!s_Instance)
                {
                    Debug.LogError("The singleton wasn't added to the scene");

                    return s_Instance;
                }
                return s_Instance;
            }
        }

        public virtual void Awake()
        {
            s_Instance = (T)(object)this;
        }

        private static T s_Instance;
    }
}
