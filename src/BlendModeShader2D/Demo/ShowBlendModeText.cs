/*
 * Shows the blend mode of the SpriteBlendModeFX on this object or a parent in the TextMesh every
 * frame, including in the editor.
 */
using UnityEngine;

namespace BlendModeShader2D.Demo
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TextMesh))]
    public class ShowBlendModeText : MonoBehaviour
    {
        private TextMesh _textMesh;
        private SpriteBlendModeFX _spriteBlendModeFX;

        void Start()
        {
            _textMesh = GetComponent<TextMesh>();
            _spriteBlendModeFX = GetComponentInParent<SpriteBlendModeFX>();
        }

        void Update()
        {
            _textMesh.text = _spriteBlendModeFX.blendMode.ToString();
        }
    }
}
