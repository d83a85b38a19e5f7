/*
 * A side-tab control with a vertical button strip docked on the left and one Panel page per
 * caption filling the rest of the area. AddPage creates a page and its button, links each to the
 * other, and selects the new page. Clicking a button goes through SelectPage, which shows one page
 * at a time. Choosing the page already shown toggles Collapsed and raises CollapseChanged, while
 * choosing another page raises SelectedPageChanged. Pages sit in a SortedList keyed by caption, so
 * indexes and the first page follow caption order, not insertion order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace aPlayer2
{
    class CollapsableTab : UserControl
    {
        ToolStrip ButtonStrip;
        /// <summary>
        /// Only SelectPage flips this. Nothing here resizes the control when it changes, so
        /// subscribers to CollapseChanged see each change.
        /// </summary>
        public bool Collapsed;
        SortedList<string, CollapsableTabPage> Pages;
        CollapsableTabPage SelectedPage;
        private ToolStripLabel toolStripLabel1;

        public CollapsableTab()
        {
            InitializeComponent();
            Pages = new SortedList<string, CollapsableTabPage>();
        }

        /// <summary>
        /// The caption is both the page's Name and its key, so a duplicate caption makes Pages.Add
        /// throw ArgumentException. The page sits to the right of the strip, fills the rest of the
        /// area, and is anchored on all sides so it follows resizing. A new page is never
        /// SelectedPage, so it is always shown, after expanding first if the control is collapsed.
        /// </summary>
        public CollapsableTabPage AddPage(string Caption)
        {
            CollapsableTabPage NewPage = new CollapsableTabPage();
            NewPage.Name = Caption;
            Controls.Add(NewPage);
            Pages.Add(Caption, NewPage);

            CollapsableTabButton NewButton = new CollapsableTabButton(Caption, NewPage);
            ButtonStrip.Items.Add(NewButton);
            NewPage.Button = NewButton;
            NewPage.Location = new Point(ButtonStrip.Width, 0);
            NewPage.Size = new Size(Width - ButtonStrip.Width, Height);
            NewPage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            NewButton.Click += Button_Click;
            SelectPage(NewPage);

            return NewPage;
        }

        void Button_Click(object sender, EventArgs e)
        {
            CollapsableTabButton b = (CollapsableTabButton)sender;
            SelectPage(b.Page);
        }

        public CollapsableTabPage CurrentPage()
        {
            return SelectedPage;
        }

        /// <summary>
        /// The index follows caption sort order. If "B" is added and then "A", index 0 is "A".
        /// </summary>
        public CollapsableTabPage GetPage(int Index)
        {
            return Pages.Values[Index];
        }

        public CollapsableTabPage GetPage(string Caption)
        {
            // An unknown caption throws KeyNotFoundException.
            return Pages[Caption];
        }

        /// <summary>
        /// This creates ButtonStrip, so it must run before AddPage. The strip is 25 pixels wide and
        /// uses Vertical270 text, so captions read bottom to top.
        /// </summary>
        void InitializeComponent()
        {
            this.ButtonStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.ButtonStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonStrip
            // 
            this.ButtonStrip.AutoSize = false;
            this.ButtonStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this.ButtonStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ButtonStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1});
            this.ButtonStrip.Location = new System.Drawing.Point(0, 0);
            this.ButtonStrip.Name = "ButtonStrip";
            this.ButtonStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ButtonStrip.Size = new System.Drawing.Size(25, 228);
            this.ButtonStrip.TabIndex = 1;
            this.ButtonStrip.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(23, 0);
            // 
            // CollapsableTab
            // 
            this.Controls.Add(this.ButtonStrip);
            this.Name = "CollapsableTab";
            this.Size = new System.Drawing.Size(224, 228);
            this.ButtonStrip.ResumeLayout(false);
            this.ButtonStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// This returns false and removes nothing when one page or fewer is left, so once a page
        /// exists, this method never removes the last one. Removal is by Page.Name, which AddPage
        /// set to the caption.
        /// </summary>
        public bool RemovePage(CollapsableTabPage Page)
        {
            if (Pages.Count > 1)
            {
                Pages.Remove(Page.Name);
                ButtonStrip.Items.Remove(Page.Button);
                Controls.Remove(Page);
                Page.Button.Dispose();
                Page.Dispose();
                // FirstPage is the page whose caption sorts first. It is selected only when not
                // already shown, as selecting the shown page would toggle Collapsed.
                if (FirstPage != SelectedPage)
                {
                    SelectPage(FirstPage);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool RemovePage(string Caption)
        {
            return RemovePage(Pages[Caption]);
        }

        public void SelectPage(CollapsableTabPage Page)
        {
            if (SelectedPage != null)
            {
                SelectedPage.Button.Checked = false;
            }

            // While collapsed, another page's button first expands the panel on the shown page,
            // then shows its own page below.
            if (Collapsed && Page != SelectedPage)
            {
                SelectPage(SelectedPage);
            }

            // On the first AddPage, SelectedPage is null, so this goes to the else branch.
            if (Page == SelectedPage)
            {
                Collapsed = !Collapsed;
                if (CollapseChanged != null)
                {
                    CollapseChanged(Collapsed);
                }
            }
            else
            {
                bool InPage;
                // Hides every other page and sets each button's Checked state to match.
                foreach (CollapsableTabPage p in Pages.Values)
                {
                    InPage = p == Page;
                    p.Visible = InPage;
                    p.Button.Checked = InPage;
                }
                SelectedPage = Page;
                if (SelectedPageChanged != null)
                {
                    SelectedPageChanged(Page);
                }
            }
        }

        /// <summary>
        /// Routes the context menu to the button strip rather than the whole control.
        /// </summary>
        ContextMenuStrip ContextMenuStrip
        {
            get { return ButtonStrip.ContextMenuStrip; }
            set {  ButtonStrip.ContextMenuStrip = value; }
        }

        CollapsableTabPage FirstPage
        {
            get
            {
                foreach (CollapsableTabPage p in Pages.Values)
                {
                    return p;
                }
                // Reached only when there are no pages.
                return null;
            }
        }

        public class CollapsableTabButton : ToolStripButton
        {
            public CollapsableTabPage Page;

            public CollapsableTabButton(string Caption, CollapsableTabPage Page)
                : base(Caption)
            {
                this.Page = Page;
            }
        }

        public class CollapsableTabPage : Panel
        {
            public ToolStripButton Button;
        }

        /// <summary>
        /// Handlers receive the new value of Collapsed.
        /// </summary>
        public event Action<bool> CollapseChanged;
        public event Action<CollapsableTabPage> SelectedPageChanged;
    }
}
