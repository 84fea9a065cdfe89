/*
 * Builds a popup with two checkbox columns that filter located sensors by reason and by physical
 * group. Each column lists the distinct non-empty values found in the view model's
 * AvailableSensors, rendered from HTML. Each also has an italic All entry that is checked while
 * nothing is selected. Ticking or clearing boxes edits the matching source list on the view model,
 * and the two change handlers keep All and the individual boxes mutually exclusive. Selections are
 * stored as the rendered plain text of each entry, which is also what the initial check state is
 * compared against.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using BradaRio.Activities;
using BradaRio.ViewModels;
using DynamicData;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;

namespace BradaRio.Activities
{
    internal class FindMyCowFilterPopupView : FrameLayout
    {
        public FindMyCowFilterPopupView(Context? context, FindMyCowLocateViewModel viewModel) : base(context)
        {
            View popupView = Inflate(context, Resource.Layout.FindMyCowPopup, this);

            popupView.FindViewById<TextView>(Resource.Id.textview_reasons).Text = BradaRio.Translations.Translations.Reasons;
            popupView.FindViewById<TextView>(Resource.Id.textview_groups).Text = BradaRio.Translations.Translations.Groups;

            LinearLayout reasoncontainer = popupView.FindViewById<LinearLayout>(Resource.Id.linearlayout_reasons)!;

            // Sensors without a command or reason are skipped; Distinct runs on the raw strings
            // before HTML parsing.
            ISpanned[] reasons = viewModel.AvailableSensors.Items
                .Where(model => !string.IsNullOrEmpty(model.Command?.Reason))
                .Select(model => model.Command.Reason!)
                .Distinct()
                .Select(reason => Html.FromHtml(reason))
                .ToArray();

            // ToString on the parsed span gives its text without markup, the same form that the
            // handlers store in SelectedReasons.
            bool[] selectedReasons = reasons.Select((sequence, i) =>
            {
                var stringReason = sequence.ToString();
                return viewModel.SelectedReasons.Contains(stringReason!);
            }).ToArray();
            
            List<CheckBox> reasoncheckboxes = new List<CheckBox>();


            // Its initial state is set before its handler is attached, so building the popup
            // raises no change events; the same holds for each item box.
            var allReasonsCheckbox = new CheckBox(this.Context)
            {
                Checked = viewModel.SelectedReasons.Count == 0,
                TextFormatted = Html.FromHtml("<i>" + BradaRio.Translations.Translations.All + "</i>")
            };

            // The handler captures reasoncheckboxes while it is still empty; the list is filled
            // below, before any user click can raise this.
            allReasonsCheckbox.CheckedChange += (sender, args) =>
            {
                ReasonCheckedChanged(viewModel, allReasonsCheckbox, reasoncheckboxes, -1, args.IsChecked);
            };

            reasoncontainer.AddView(allReasonsCheckbox);

            // Each lambda captures its own i, so every box reports its position in reasons, which
            // equals its index in reasoncheckboxes.
            reasoncheckboxes.AddRange(reasons.Select((reason, i) =>
               {
                   var checkBox = new CheckBox(this.Context)
                   {
                       Checked = selectedReasons[i],
                       TextFormatted = reason
                   };
                   
                   checkBox.CheckedChange += (sender, args) =>
                   {
                       ReasonCheckedChanged(viewModel, allReasonsCheckbox, reasoncheckboxes, i, args.IsChecked);
                   };

                   return checkBox;
               }));

            foreach (var checkbox in reasoncheckboxes)
            {
                reasoncontainer.AddView(checkbox);
            }

            LinearLayout groupcontainer = popupView.FindViewById<LinearLayout>(Resource.Id.linearlayout_groups)!;

            // Built the same way as the reasons, keyed on the physical group of each sensor's
            // animal; sensors lacking a device, animal or group name are left out.
            ISpanned[] groups = viewModel.AvailableSensors.Items
                .Where(model => !string.IsNullOrEmpty(model.Device?.Animal?.PhysicalGroupName))
                .Select(model => model.Device!.Animal!.PhysicalGroupName!)
                .Distinct()
                .Select(group => Html.FromHtml(group))
                .ToArray();

            bool[] selectedgroups = groups.Select((sequence, i) =>
            {
                var stringGroup = sequence.ToString();
                return viewModel.SelectedGroups.Contains(stringGroup!);
            }).ToArray();

            List<CheckBox> groupCheckboxes = new List<CheckBox>();


            var allGroupsCheckbox = new CheckBox(this.Context)
            {
                Checked = viewModel.SelectedGroups.Count == 0,
                TextFormatted = Html.FromHtml("<i>" + BradaRio.Translations.Translations.All + "</i>")
            };

            allGroupsCheckbox.CheckedChange += (sender, args) =>
            {
                GroupCheckedChanged(viewModel, allGroupsCheckbox, groupCheckboxes, -1, args.IsChecked);
            };

            groupcontainer.AddView(allGroupsCheckbox);

            groupCheckboxes.AddRange(groups.Select((group, i) =>
            {
                var checkBox = new CheckBox(this.Context)
                {
                    Checked = selectedgroups[i],
                    TextFormatted = group
                };

                checkBox.CheckedChange += (sender, args) =>
                {
                    GroupCheckedChanged(viewModel, allGroupsCheckbox, groupCheckboxes, i, args.IsChecked);
                };

                return checkBox;
            }));

            foreach (var checkbox in groupCheckboxes)
            {
                groupcontainer.AddView(checkbox);
            }
        }

        /// <summary>
        /// Keeps the All box and the reason boxes mutually exclusive; index -1 means the All box.
        /// Checking All clears the selection and unchecks every reason. Each of those unchecks
        /// re-enters here with a valid index and finds nothing to remove. Setting All to true again
        /// raises no further event because it is already checked.
        /// </summary>
        private static void ReasonCheckedChanged(FindMyCowLocateViewModel viewModel, CheckBox allCheckbox, List<CheckBox> checkboxes, int index, bool isChecked)
        {
            if (isChecked)
            {
                if (index == -1)
                {
                    viewModel.SelectedReasonsSourceList.Clear();
                    foreach (var checkbox in checkboxes)
                        checkbox.Checked = false;
                }
                else
                {
                    // Text is the rendered span text, matching the stored form; the Contains check
                    // keeps a value from being added twice.
                    string reasonText = checkboxes[index].Text;
                    if (!viewModel.SelectedReasons.Contains(reasonText))
                    {
                        viewModel.SelectedReasonsSourceList.Add(reasonText);
                        // Unchecking All re-enters with index -1 and isChecked false, which
                        // matches neither branch and does nothing.
                        allCheckbox.Checked = false;
                    }
                }
            }
            else if (index >= 0)
            {
                // When the last selected reason is cleared, All is checked again, which re-enters
                // as index -1 and clears the already empty source list. Unchecking All by hand
                // changes nothing in the selection.
                var reason = checkboxes[index].Text;
                viewModel.SelectedReasonsSourceList.Remove(reason);
                if (viewModel.SelectedReasons.Count == 0)
                {
                    allCheckbox.Checked = true;
                }
            }
        }
        /// <summary>
        /// Same rules as ReasonCheckedChanged, applied to SelectedGroupsSourceList, SelectedGroups
        /// and the group boxes.
        /// </summary>
        private static void GroupCheckedChanged(FindMyCowLocateViewModel viewModel, CheckBox allCheckbox, List<CheckBox> checkboxes, int index, bool isChecked)
        {
            if (isChecked)
            {
                if (index == -1)
                {
                    viewModel.SelectedGroupsSourceList.Clear();
                    foreach (var checkbox in checkboxes)
                        checkbox.Checked = false;
                }
                else
                {
                    string groupText = checkboxes[index].Text;
                    if (!viewModel.SelectedGroups.Contains(groupText))
                    {
                        viewModel.SelectedGroupsSourceList.Add(groupText);
                        allCheckbox.Checked = false;
                    }
                }
            }
            else if (index >= 0)
            {
                var group = checkboxes[index].Text;
                viewModel.SelectedGroupsSourceList.Remove(group);
                if (viewModel.SelectedGroups.Count == 0)
                {
                    allCheckbox.Checked = true;
                }
            }
        }
    }
}
