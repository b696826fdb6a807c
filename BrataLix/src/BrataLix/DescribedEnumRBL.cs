/*
 * Shows a chosen set of enum members as radio buttons labelled with their descriptions and maps
 * the selected label back to its member. Setter receives the new member when the selection on
 * losing focus differs from the one on gaining focus.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using LanmeBex; //EnumDescription

namespace BrataLix
{
    public class DescribedEnumRBL<T> : RadioButtonList where T : Enum
    {
        public Action<T> Setter { get; set; }

        public T SelectedEnumValue
        {
            get
            {
                // Members are matched by description text, so two members sharing a description
                // resolve to the first one declared, and no selection yields default(T).
                foreach (var member in (T[])Enum.GetValues(typeof(T)))
                {
                    if (member.GetDescription() == (string)this.SelectedValue)
                        return member;
                }
                return default(T);
            }
            set
            {
                // A value whose description is not in the data store leaves nothing matched.
                SelectedValue = value.GetDescription();
            }
        }

        public void SetDataStore(params T[] enumValues)
        {
            string[] strings = new string[enumValues.Length];
            for (int i = 0; i < enumValues.Length; i++)
            {
                strings[i] = enumValues[i].GetDescription();
            }
            DataStore = strings;
        }

        string OldSelectedValue { get; set; }
        public DescribedEnumRBL(params T[] enumValues)
        {
            SetDataStore(enumValues);

            // The radio list tracks changes per focus period instead of per drop-down opening, so
            // Setter runs on losing focus.
            GotFocus += (sender, e) =>
            {
                OldSelectedValue = (string)SelectedValue;
            };

            LostFocus += (sender, e) =>
            {
                if ((string)this.SelectedValue != OldSelectedValue)
                {
                    this.Setter?.Invoke(SelectedEnumValue);
                }
            };
        }

        /// <summary>
        /// Lists every member in declared order.
        /// </summary>
        public DescribedEnumRBL() : this((T[])Enum.GetValues(typeof(T))) { }
    }
}
