/*
 * Shows enum members in a drop-down by their descriptions and maps the chosen text back to a
 * member. The data store holds description strings, so selection is matched by text. The opening
 * and closing events compare the text before and after the list is shown, and Setter gets the
 * mapped member only when that text differs.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

using LanmeBex; //EnumDescription

namespace BrataLix
{
    public class DescribedEnumDropDown<T> : DropDown where T : Enum
    {
        public Action<T> Setter { get; set; }

        public T SelectedEnumValue
        {
            get
            {
                // Searches every member of T, not only those passed to SetDataStore; the first
                // member whose description matches wins, so two members sharing a description both
                // map to the earlier one.
                foreach (var member in (T[])Enum.GetValues(typeof(T)))
                {
                    if (member.GetDescription() == (string)this.SelectedValue)
                        return member;

                }
                // No match, such as an empty selection, yields the zero value of T whether or not
                // it names a member.
                return default(T);
            }
            set
            {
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
        public DescribedEnumDropDown(params T[] enumValues)
        {
            SetDataStore(enumValues);

            DropDownOpening += (sender, e) =>
            {
                // Captured here so DropDownClosed can tell a real change from opening and closing
                // on the same item.
                OldSelectedValue = (string)SelectedValue;
            };

            DropDownClosed += (sender, e) =>
            {
                if ((string)this.SelectedValue != OldSelectedValue)
                {
                    this.Setter?.Invoke(SelectedEnumValue);
                }
            };
        }

        public DescribedEnumDropDown() : this((T[])Enum.GetValues(typeof(T))) { }
    }
}
