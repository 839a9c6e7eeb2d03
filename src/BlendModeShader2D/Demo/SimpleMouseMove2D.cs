/*
 * While the right mouse button is held, the cursor's world position becomes the target and the
 * object eases toward it.
 */
using UnityEngine;

namespace BlendModeShader2D.Demo
{
    public class SimpleMouseMove2D : MonoBehaviour
    {
        public float moveSpeed = 0.1f;

        private Vector2 _targetPos;

        void Start()
        {
            _targetPos = transform.position;
        }

        void Update()
        {
            if (Input.GetMouseButton(1))
            {
                _targetPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            if (Vector2.Distance(transform.position, _targetPos) > 0.05f)
            {
                // Each frame covers a share of the remaining distance equal to moveSpeed times
                // deltaTime, about 0.0017 at 60 fps, and movement stops within 0.05 units of the
                // target.
                transform.position = Vector2.Lerp(transform.position, _targetPos, moveSpeed * Time.deltaTime);
            }
        }
    }
}
