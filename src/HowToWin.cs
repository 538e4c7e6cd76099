/*
 * Controls the paged instructions screen. It keeps a counter over the instruction objects,
 * highlights the page icon for the panel's current page and hands closing back to Menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class HowToWin : MonoBehaviour {

        public static HowToWin instance;
        public UILabel label;
        public int ctr = 0;
        
        public Menu menu;
        public UIPagedPanel ui_paged_panel;

        public UISprite[] pages_icon;
        public Color default_color;
        public Color current_color;

        public List<GameObject> insruction = new List<GameObject>();  // lisat sang lahat nga content para sa ilan instructions

        /// <summary>
        /// The static field always holds the most recently awakened instance.
        /// </summary>
        public void Awake() { instance = this; }

        public void InitializeHowToWin()
        {
		       ui_paged_panel.transform.localPosition = Vector3.zero;
               LearnMore();
        }

        /// <summary>
        /// Advances ctr and wraps to 0 after the last entry, so three entries cycle 0, 1, 2, 0. An
        /// empty list also leaves ctr at 0.
        /// </summary>
        public void LearnMore()
        {
                if (ctr < insruction.Count - 1)
                        ++ctr;
                else
                        ctr = 0;
        }

        public void CloseInstructionsPage()
        {
			ui_paged_panel.transform.localPosition = Vector3.zero;
			menu.CloseInstructionsPage();
        }

        public void OpenUrl(){
        Application.OpenURL ("http://www.regatta-game.example");
        }

		/// <summary>
		/// PageNum is treated as one-based: page 2 colours icon 1 and resets every other icon.
		/// </summary>
		public void UpdatePage()
		{
		      
              for (int i=0;i<pages_icon.Length;i++)
              {
                    pages_icon[i].color = default_color;

                    if(i== ui_paged_panel.PageNum-1)
                         pages_icon[i].color = current_color;
              }
		}

}
