/*
 * Shows a social friend's avatar, name and level in a UI row. Setting the friend fills in the
 * labels at once and shows either the friend's cached texture or a default one. If the texture is
 * missing and the object is active, it downloads the image from the friend's URL. OnEnable repeats
 * the download or redraw for rows that were inactive when the friend was set. A downloaded texture
 * is stored back on the friend, so later rows can reuse it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Map
{
    public class Avatar : MonoBehaviour
    {
        public Image avatar;
        public Text nameLabel;

        public GameObject levelWrapper;
        public Text level;

        private Game.Social.Friend _friend;
        public Game.Social.Friend friend
        {
            get
            {
                return _friend;
            }

            set
            {
                _friend = value;

                if (_friend != null)
                {
                    // The level wrapper is hidden for levels below 1, but the level text is still
                    // written.
                    levelWrapper.SetActive(_friend.level >= 1);
                    level.text = _friend.level.ToString();
                    nameLabel.text = _friend.name.ToString();

                    if (_friend.image != null)
                    {
                        avatar.sprite = Sprite.Create(_friend.image, new Rect(0f, 0f, _friend.image.width, _friend.image.height), Vector2.zero);
                    }
                    else
                    {
                        Texture2D tempTexture = Singleton<Game.State>.Instance.defaultAvatar;
                        avatar.sprite = Sprite.Create(tempTexture, new Rect(0f, 0f, tempTexture.width, tempTexture.height), Vector2.zero);

                        // A coroutine cannot be started on an inactive object, so in that case the
                        // download waits for OnEnable.
                        if (this.gameObject.activeInHierarchy)
                        {
                            if (_friend.imageUrl != null)
                            {
                                StartCoroutine(LoadAvatar());
                            }
                        }
                    }
                }
            }
        }

        void OnEnable()
        {
            if (friend != null)
            {
                if (friend.image == null)
                {
                    if (friend.imageUrl != null)
                    {
                        StartCoroutine(LoadAvatar());
                    }
                }
                else
                {
                    avatar.sprite = Sprite.Create(friend.image, new Rect(0f, 0f, friend.image.width, friend.image.height), Vector2.zero);
                }
            }
        }

        IEnumerator LoadAvatar()
        {
            // Remembers which friend started the download, so that a result arriving after the row
            // has been reassigned is not applied to the new friend.
            Game.Social.Friend loadingFriend = friend;
            WWW www = new WWW(friend.imageUrl);
            yield return www;

            if (friend != null && friend == loadingFriend)
            {
                // The texture is stored only if no other row has filled it in the meantime, and
                // only when the request reports no error.
                if (friend.image == null)
                {
                    if (www == null || www.error == null)
                    {
                        friend.image = www.textureNonReadable;
                    }
                }

                if (friend.image != null)
                {
                    avatar.sprite = Sprite.Create(friend.image, new Rect(0f, 0f, friend.image.width, friend.image.height), Vector2.zero);
                }
            }

            // Disposed on every path, including when the friend has changed during the download.
            www.Dispose();
        }
    }
}
