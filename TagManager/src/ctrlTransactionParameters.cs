/*
 * Builds a panel of parameter rows, each a name label, an input or a column mask, and a validity
 * label, placed by hand in pixels. LoadParameters filters the given parameters, wraps each in a
 * ParameterUI, styles its controls and moves advanced ones to the end of the shared parameters
 * list. Every later change goes through display_parameters, which walks that list top to bottom,
 * chooses which rows to show and places each one through insert_parameter_table_row. An edit in
 * any row comes back through p_InputChanged, which redraws and then raises InputChanged.
 * LoadValues and both validation checks work on the list, so LoadParameters must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using TagManager.Entities;
using TagManager.ExternalDB;

namespace TagManager
{
    public partial class ctrlTransactionParameters : UserControl
    {
        /// <summary>
        /// Reset to false on every LoadParameters, so each new parameter set starts with advanced
        /// rows folded away.
        /// </summary>
        bool show_advanced = false;

        /// <summary>
        /// Pixel layout values; y_offset is the top and bottom margin and also the indent for
        /// subgroup rows.
        /// </summary>
        const int y_offset = 20;
        const int row_height = 22;
        const int row_padding = 10;
        const int col_padding = 5;
        const int name_width = 240;
        const int input_width = 160;
        const int validation_width = 120;

        /// <summary>
        /// Holds the rows in display order: non-advanced rows first, then advanced ones, each group
        /// in input order.
        /// </summary>
        List<ParameterUI> parameters = new List<ParameterUI>();

        public event EventHandler InputChanged;

        public ctrlTransactionParameters()
        {
            InitializeComponent();
        }

        public void LoadParameters(Parameter[] p, bool transaction_only=true, bool hidden=false)
        {
            // Clear also drops the link, so it is added back before any rows.
            this.Controls.Clear();
            this.Controls.Add(linkAdvanced);
            linkAdvanced.Visible = true;
            show_advanced = false;
            
            parameters.Clear();

            foreach (Parameter param in p)
            {
                // With transaction_only set, only per-transaction parameters get rows; hidden
                // parameters are skipped unless hidden is true.
                if (transaction_only && !param.PerTransaction)
                    continue;

                if (param.Hidden && !hidden)
                    continue;

                ParameterUI ui = new ParameterUI(param);
                ui.InputChanged += p_InputChanged;
                ui.ValidateInput(false);
                parameters.Add(ui);

                ui.lblName.Font = new Font(ui.lblName.Font.FontFamily, 10);
                ui.lblName.Anchor = AnchorStyles.Top;
                ui.lblName.Size = new Size(name_width, row_height);

                ui.InputControl.Anchor = AnchorStyles.Top;
                ui.InputControl.Width = input_width;

                ui.InputMask.Anchor = AnchorStyles.Top;
                ui.InputMask.AutoSize = false;
                ui.InputMask.Size = new Size(input_width, row_height);
                ui.InputMask.BorderStyle = BorderStyle.FixedSingle;

                ui.lblValid.Anchor = AnchorStyles.Top;
                ui.lblValid.AutoSize = true;
                ui.lblValid.MinimumSize = new Size(validation_width, row_height);
            }

            int N = parameters.Count;
            // Moves advanced rows to the end without changing their relative order; N shrinks so
            // moved rows are not visited again. For [A adv, B, C adv, D] this gives [B, D, A, C].
            for (int i = 0; i < N; i++)
            {
                if (parameters[i].Param.Advanced)
                {
                    parameters.Add(parameters[i]);
                    // RemoveAt(i) drops the original entry, because the copy just added sits at a
                    // higher index.
                    parameters.RemoveAt(i);

                    N--;
                    i--;
                }
            }
              
            display_parameters();
        }

        public void LoadValues(Transaction data)
        {
            foreach (ParameterUI p in parameters)
            {
                // Parameters missing from ParamValues keep whatever value they already had.
                if (data.ParamValues.ContainsKey(p.Param.Name))
                {
                    p.SetValue(data.ParamValues[p.Param.Name]);
                }
            }

            display_parameters();
        }

        public void ShowAdvanced(bool show)
        {
            show_advanced = show;
            display_parameters();
        }

        public bool ValidateAll()
        {
            bool valid = true;

            // Calls ValidateInput(true) on every remaining field instead of stopping at the first
            // failure; per-tag parameters mapped to a column are skipped.
            foreach(ParameterUI p in parameters)
            {
                if (!p.Param.IsVisible()) continue;
                if (!p.Param.Required) continue;
                if (p.Param.PerTag && p.Param.Column >= 0) continue;

                if (!p.ValidateInput(true))
                    valid = false;
            }
                
            return valid;
        }

        public bool RequiredDone()
        {
            foreach (ParameterUI p in parameters)
                if (p.Param.IsVisible() && p.Param.Required && !p.Param.HasInput)
                    return false;

            return true;
        }

        public void RefreshDisplay()
        {
            display_parameters();
        }




        /// <summary>
        /// Redraws before raising InputChanged, so listeners see the updated layout and height.
        /// </summary>
        void p_InputChanged()
        {
            display_parameters();

            if (this.InputChanged != null)
                this.InputChanged(this, new EventArgs());
        }

        void display_parameters()
        {
            // Fetched on every redraw, so column masks show the grid's current column names.
            string[] column_names = FrmMain.Instance.TagGrid.GetColumnNames(true);
            bool hidden_advanced = false;

            // Centres the rows; with Width 800 this gives (800-240-160-240-10)/2 = 75, and a
            // narrow panel clamps to 0.
            int this_x = (this.Width - name_width - input_width - validation_width*2 - row_padding) / 2;
            if (this_x < 0) this_x = 0;
            int this_y = y_offset;
            
            foreach (ParameterUI p in parameters)
            {
                bool display = false;

                if (p.Param.IsVisible())
                { // Parameter is active

                    // A row that is already on screen, or is required and still empty, is shown
                    // even when it is advanced and advanced rows are folded away.
                    if (p.InputControl.Visible || (p.Param.Required && !p.HasInput()))
                    { // Is supposed to be visible
                        display = true;
                    }
                    else if (p.Param.Advanced && !show_advanced)
                    { // Is advanced
                        hidden_advanced = true;
                    }
                    else
                    {
                        display = true;
                    }
                }

                if (display)
                {
                    if (p.Param.Column >= 0)
                    {
                        // A non-empty mask text is what later makes insert_parameter_table_row
                        // show the mask instead of the input.
                        p.InputMask.Text = Properties.Resources.ctrlTransactionParameters_display_parameters_Column__ + column_names[p.Param.Column] + "\"";
                    }
                    else
                    {
                        p.InputMask.Text = "";
                    }

                    Rectangle pos = insert_parameter_table_row(p, this_x, this_y);
                    this_y += pos.Height;
                }
                else
                { // Should not be visible
                    p.InputControl.Visible = false;
                    p.lblName.Visible = false;
                    p.lblValid.Visible = false;
                }
            }

            // The link appears only while advanced rows are folded and at least one row was held
            // back for that reason.
            linkAdvanced.Visible = !(show_advanced) && hidden_advanced;
            linkAdvanced.Location = new Point(this_x + input_width + name_width + row_padding, this_y); // Right side

            if(linkAdvanced.Visible) this_y += row_height + row_padding;
            // The panel grows to fit its rows, plus 32 pixels more when the link is showing.
            this.Height = this_y + y_offset;
        }

        Rectangle insert_parameter_table_row(ParameterUI p, int x, int y)
        {
            Rectangle area = new Rectangle();
            area.X = x;
            area.Y = y;

            // Subgroup rows are indented by 20 pixels.
            if(p.Param is SubgroupParameter)
                x += y_offset;

            p.lblName.Location = new Point(x, y);
            p.lblName.Visible = true;
            x += name_width + col_padding;
            this.Controls.Add(p.lblName);

            if (p.InputMask.Text.Length > 0)
            {
                p.InputControl.Visible = false;

                p.InputMask.Visible = true;
                p.InputMask.Location = new Point(x, y);
                p.lblValid.Visible = false;
                x += input_width + validation_width + col_padding;
                this.Controls.Add(p.InputMask);
            }
            else
            {
                p.InputControl.Visible = true;
                p.InputMask.Visible = false;

                p.InputControl.Location = new Point(x, y);

                if (p.InputControl is Label)
                {
                    // An auto-sized label is capped at 280 pixels wide with no height limit, so
                    // long text wraps and makes the row taller.
                    if (((Label)p.InputControl).AutoSize)
                        p.InputControl.MaximumSize = new Size(input_width + validation_width, 0);
                    p.lblValid.Visible = false;
                    x += input_width + validation_width + col_padding;
                }
                else
                {
                    x += input_width + col_padding;
                    // Sits 2 pixels lower than the input, beside it.
                    p.lblValid.Location = new Point(x, y + 2);
                    x += validation_width;
                }

                this.Controls.Add(p.InputControl);
            }

            // Finally insert the validity label
            p.lblValid.Visible = p.InputMask.Text.Length == 0 && !(p.InputControl is Label);
            this.Controls.Add(p.lblValid);

            area.Width = x - area.X;
            // A row is at least 22 pixels plus padding; a wrapped 40-pixel label gives 50. Callers
            // use only Height.
            area.Height = Math.Max(row_height, p.InputControl.Height) + row_padding;

            return area;
        }
        

        private void linkAdvanced_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Shows the advanced rows; LoadParameters or ShowAdvanced(false) can fold them away
            // again.
            linkAdvanced.Visible = false;
            show_advanced = true;
            display_parameters();
        }
    }
}
