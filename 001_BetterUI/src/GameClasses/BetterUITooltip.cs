/*
 * After the game fills a tooltip, resizes it to its text: a text of more than 50 lines is swapped
 * for a short notice, then the text and topic boxes are widened from character counts and the
 * background is set to the wider of the two plus a margin.
 */
using HarmonyLib;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BetterUI.GameClasses {
    internal class BetterUITooltip {
        [HarmonyPatch(typeof(UITooltip), "UpdateTextElements")]
        public static class UITooltip_UpdateTextElements_Postfix {
            public static void Postfix(UITooltip __instance) {
                if(UITooltip.m_tooltip == null || __instance.m_text == "")
                    return;

                RectTransform rectTextTransform = Utils.FindChild(UITooltip.m_tooltip.transform, "Text") as RectTransform;
                RectTransform rectTopicTransform = Utils.FindChild(UITooltip.m_tooltip.transform, "Topic") as RectTransform;
                RectTransform rectPaperTransform = UITooltip.m_tooltip.transform.GetChild(0) as RectTransform;

                int splitLines = __instance.m_text.Split('\n').Length;
                if (splitLines > 50) {
                    __instance.m_text = "Текст не поместился (см описание в меню для крафта)";
                    rectTextTransform.GetComponent<Text>().text = __instance.m_text;
                }

                if (rectTextTransform != null && rectTopicTransform != null && rectPaperTransform != null) {
                    // Widths are estimated per character, 6 units for the longest text line and 15
                    // for each topic character: a 40-character line and a 10-character topic give
                    // 240 and 150, so the background is 240 + 25 = 265.
                    int maxSymbols = __instance.m_text.Split('\n').Max(s => s.Length);
                    float textWidth = 6f * maxSymbols;

                    float topicWidth = 15f * __instance.m_topic.Length; 
                    rectTextTransform.sizeDelta = new Vector2(textWidth, rectTextTransform.sizeDelta.y);
                    rectTopicTransform.sizeDelta = new Vector2(topicWidth, rectTopicTransform.sizeDelta.y);


                    rectPaperTransform.sizeDelta = new Vector2(Mathf.Max(textWidth, topicWidth) + 25, rectPaperTransform.sizeDelta.y);
                }
            }
        }
    }
}
