/*
 * Example that shows a texture in a UI Image, saves it under the key "texture", and loads it back,
 * rebuilding the sprite so the loaded pixels appear.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BayatGames.SaveGamePro.Examples
{
    public class SaveTexture2D : MonoBehaviour
    {
        public Texture2D texture;
        public Image image;

        private void Awake()
        {
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)); //Set sprite to apply texture2D
        }

        public void ClearImage()
        {
            // Blanking the image lets a following Load show visibly that the sprite came from
            // saved data.
            image.sprite = null;
        }

        public void Save()
        {
            SaveGame.Save<Texture2D>("texture", texture);
        }

        public void Load()
        {
            texture = SaveGame.Load<Texture2D>("texture");
            image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
