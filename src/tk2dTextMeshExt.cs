using UnityEngine;

namespace Cerulean.ExtensionMethods
{
    public static class tk2dTextMeshExt
    {
        // Sets the text and commits it to the mesh.
        public static void SetText(this tk2dTextMesh mesh, string text)
        {
            mesh.text = text;
            mesh.Commit();
        }

        /// <summary>
        /// Sets the text and bounces the label: its scale goes up to bounceScale (of a resting
        /// scale of 1) and back within duration, in real time, through a SystemBounce on the
        /// label, added on first use. A bounce still running is cut off, so repeated updates never
        /// leave the label enlarged.
        /// </summary>
        public static void SetTextWithBounce(this tk2dTextMesh mesh, string text, float bounceScale = 1.25f, float duration = 0.5f)
        {
            mesh.SetText(text);
            SystemBounce bounce = mesh.GetComponent<SystemBounce>();
            if (bounce == null)
            {
                bounce = mesh.gameObject.AddComponent<SystemBounce>();
            }
            else
            {
                // OnDisable cancels the bounce in progress.
                bounce.enabled = false;
                bounce.enabled = true;
            }
            Transform transform = mesh.transform;
            transform.localScale = new Vector3(1f, 1f, transform.localScale.z);
            bounce.Bounce(bounceScale, duration);
        }

        // Changes the font and commits the mesh.
        public static void SetFont(this tk2dTextMesh mesh, tk2dFontData font)
        {
            mesh.font = font;
            mesh.Commit();
        }
    }
}
