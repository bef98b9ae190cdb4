/*
 * Uploads a texture as a JPEG file to the image endpoint. upload creates a temporary host object,
 * stores the image, file name and optional callbacks, then starts the coroutine. The coroutine
 * copies the texture into a CPU-readable one, passes it to TextureScale.Bilinear with 256 by 256,
 * encodes it and posts it. It then reports through whichever callback applies and destroys the
 * host object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



namespace seltenex.server
{
    class _image_upload : MonoBehaviour
    {
        public delegate void Delegate();
        public string _out_json;
        public Delegate _complete_delegat;
        public Delegate _fail_delegat;
        public Texture2D upload_image;
        public string save_name;

        string path;
        
        public static void upload(Texture2D upload_image,string save_name,Delegate onComplete=null,Delegate onFail=null)
        {
            GameObject _this = new GameObject("lib upload image object");
            _image_upload _script = _this.AddComponent<_image_upload>();

            _script.upload_image = upload_image;
            _script.save_name = save_name;

            _script._complete_delegat = onComplete;
            _script._fail_delegat = onFail;

            _script.upload();

        }
        public void upload()
        {
            path = _server._upload_image_php_path;
            StartCoroutine(php());
        }

        /// <summary>
        /// Copies through a temporary render target because ReadPixels reads from the active
        /// RenderTexture. The previously active target is put back and the temporary one released,
        /// which leaves other rendering as it was.
        /// </summary>
        public Texture2D TextureReadable(Texture2D source)
        {
            RenderTexture renderTex = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
            Graphics.Blit(source, renderTex);
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = renderTex;
            Texture2D readableTexture = new Texture2D(source.width, source.height);
            readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            readableTexture.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTex);
            return readableTexture;
        }

        public IEnumerator php(){
            WWWForm form = new WWWForm();
            
            Texture2D _texture = TextureReadable(upload_image);
            TextureScale.Bilinear(_texture, 256, 256);
            byte[] img_bytes = _texture.EncodeToJPG();
            // The readable copy is only needed for its bytes, so it is destroyed right after
            // encoding.
            Destroy(_texture);

            // save_name becomes the uploaded file's name inside the multipart field fileToUpload.
            form.AddBinaryData("fileToUpload", img_bytes, save_name, "image/jpg");
            WWW PHP = new WWW(path, form);
            yield return PHP;

            // Unlike the database workers, this raises no shared event, and either callback may be
            // null.
            if (PHP.error != null)
            {
                print("Error : " + PHP.error+"\n"+PHP.text);
                if (_fail_delegat != null)
                {
                    _fail_delegat();
                }

            }
            else
            {
                print(PHP.text);
                if (_complete_delegat != null)
                {
                    _complete_delegat();
                }
            }

            PHP.Dispose();
            Destroy(gameObject);
        }
    }
}
