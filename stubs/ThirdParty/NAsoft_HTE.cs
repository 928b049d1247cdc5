// Stand-in for NAsoft's text typing effect (NAsoft_HTE.HTE_forInspector): Begin_Typing reveals originString
// one character per frame on the UILabel of the same object, and isPlaying is true until all of it shows.
using UnityEngine;

namespace NAsoft_HTE
{
    public class HTE_forInspector : MonoBehaviour
    {
        public string originString = "";
        public bool isPlaying;

        int mShown;

        public void Begin_Typing()
        {
            mShown = 0;
            isPlaying = true;
            enabled = true;
            Show();
        }

        protected void Update()
        {
            if (!isPlaying)
                return;
            mShown++;
            Show();
        }

        void Show()
        {
            string text = originString ?? "";
            if (mShown >= text.Length)
            {
                mShown = text.Length;
                isPlaying = false;
            }
            UILabel label = GetComponent<UILabel>();
            if (label != null)
                label.text = text.Substring(0, mShown);
        }
    }
}
