// Stand-in for the Quasar engine's GUI layouts: controls, groups, focus, dialogs and the scene
// whose nodes the layout's template makes.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Template;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Input;

namespace Quasar.GUI
{
    public class Control
    {
        internal string ControlId = "";
        internal Layout OwnerLayout;

        public virtual string ControlType { get { return ""; } }
        public virtual void Update() { }
        public virtual void Dispose() { }

        public event Action<Control> OnRemoved;

        internal void RaiseRemoved()
        {
            if (OnRemoved != null)
                OnRemoved(this);
        }
    }

    public class LayoutElement : Element
    {
    }

    public class Layout
    {
        readonly string templateName;
        internal readonly List<Control> Controls = new List<Control>();
        internal LayoutScene Scene;
        internal Dialog OpenDialog;

        public Layout(string name, string title, string templateName)
        {
            Title = title;
            this.templateName = templateName;
        }

        public string Title { get; private set; }
        public bool IsDialogShown { get { return OpenDialog != null; } }
        internal GameTemplate Template { get { return TemplateManager.Templates.Get(templateName); } }

        public event Func<Layout, PlayerIndex, bool> OnCancel;

        /// <summary>The first group added holds the focus.</summary>
        internal Group FocusGroup
        {
            get
            {
                foreach (Control c in Controls)
                    if (c is Group)
                        return (Group)c;
                return null;
            }
        }

        public Button AddButton(Group group, string id, string text, Action<Button, PlayerIndex> onClick)
        {
            Button button = new Button(this, id, text);
            if (onClick != null)
                button.OnInteraction += onClick;
            group.Add(button);
            return button;
        }

        public Selector AddSelector(Group group, string id, string text, bool wraps)
        {
            Selector selector = new Selector(this, id, text, wraps);
            group.Add(selector);
            return selector;
        }

        public void AddControl(Control control)
        {
            control.OwnerLayout = this;
            Controls.Add(control);
            if (Scene != null)
                Scene.AddNode(control);
        }

        public Control GetControl(string path)
        {
            string[] parts = path.Split('/');
            foreach (Control c in Controls)
            {
                if (c.ControlId != parts[0])
                    continue;
                if (parts.Length == 1)
                    return c;
                Group g = c as Group;
                return g == null ? null : g.Find(parts[1]);
            }
            return null;
        }

        public void Remove(string path)
        {
            Control control = GetControl(path);
            if (control == null)
                return;
            foreach (Control c in Controls)
            {
                Group g = c as Group;
                if (g != null)
                    g.RemoveControl(control);
            }
            Controls.Remove(control);
            control.RaiseRemoved();
        }

        public void ShowDialog(string title, string text, DialogOptions options, Action<DialogResult, PlayerIndex> onResult)
        {
            ShowDialog(title, text, options, 0, onResult);
        }

        public void ShowDialog(string title, string text, DialogOptions options, int delayMs, Action<DialogResult, PlayerIndex> onResult)
        {
            CloseDialog();
            OpenDialog = new Dialog(this, title, text, options, delayMs, onResult);
            if (Scene != null)
                Scene.AddDialogNode(OpenDialog);
        }

        public void ShowMessage(string title, string text)
        {
            ShowDialog(title, text, DialogOptions.Ok, null);
        }

        internal void CloseDialog()
        {
            if (OpenDialog != null && OpenDialog.Node != null && OpenDialog.Node.Parent != null)
                OpenDialog.Node.Parent.removeChild(OpenDialog.Node);
            OpenDialog = null;
        }

        /// <summary>
        /// One frame of input: an open dialog takes it all; else the controls update, the focused
        /// group moves, a selector steps, A presses the focused control and B cancels.
        /// </summary>
        public void Update()
        {
            if (OpenDialog != null)
            {
                OpenDialog.Update();
                return;
            }
            foreach (Control c in Controls.ToArray())
                if (!(c is Group))
                    c.Update();
            if (OpenDialog != null)
                return;

            PlayerIndex player = PlayerIndex.One;
            Group group = FocusGroup;
            if (group != null && group.Count > 0)
            {
                if (InputManager.MenuUpRepeat())
                    group.Move(-1);
                if (InputManager.MenuDownRepeat())
                    group.Move(1);
                Selector selector = group.Active as Selector;
                if (selector != null && InputManager.MenuLeftRepeat())
                    selector.Step(-1);
                if (selector != null && InputManager.MenuRightRepeat())
                    selector.Step(1);
                if (InputManager.MenuInteract())
                {
                    ((Button)group.Active).RaiseInteraction(player);
                    return;
                }
            }
            if (InputManager.MenuCancel())
            {
                if (group != null && group.RaiseCancel(player))
                    return;
                if (OnCancel != null)
                    OnCancel(this, player);
            }
        }
    }

    /// <summary>Shows a layout: its nodes are made through the layout's template when it is built.</summary>
    public class LayoutScene : Scene
    {
        readonly Layout layout;
        readonly LayoutElement root = new LayoutElement();

        public LayoutScene(Layout layout)
        {
            this.layout = layout;
            layout.Scene = this;
            layout.Template.BuildElement(layout, root);
            Add(root);
            foreach (Control control in layout.Controls)
                AddNode(control);
            if (layout.OpenDialog != null)
                AddDialogNode(layout.OpenDialog);
        }

        internal void AddNode(Control control)
        {
            GameTemplate template = layout.Template;
            Group group = control as Group;
            if (group != null)
            {
                Element groupNode = template.CreateGroup(group);
                group.Node = groupNode;
                foreach (GroupControl child in group.Items)
                    groupNode.addChild(template.CreateGroupControl(child, group));
                root.addChild(groupNode);
            }
            else
                root.addChild(template.CreateControl(control));
        }

        internal void AddGroupControl(Group group, GroupControl control)
        {
            if (group.Node != null)
                group.Node.addChild(layout.Template.CreateGroupControl(control, group));
        }

        internal void AddDialogNode(Dialog dialog)
        {
            dialog.Node = layout.Template.CreateDialog(layout, dialog);
            root.addChild(dialog.Node);
        }
    }
}

namespace Quasar.GUI.Controls
{
    public enum DialogOptions { Ok, YesNo, OkCancel }

    public enum DialogResult { Yes, YesButton = Yes, No, Ok, Cancel }

    public class Dialog
    {
        readonly Layout layout;
        readonly Action<DialogResult, PlayerIndex> callback;
        readonly long openedAt;
        readonly int delayMs;
        internal readonly string Title, Text;
        internal readonly DialogResult[] Answers;
        internal int Chosen;
        internal Element Node;

        internal Dialog(Layout layout, string title, string text, DialogOptions options, int delayMs, Action<DialogResult, PlayerIndex> callback)
        {
            this.layout = layout;
            Title = title;
            Text = text;
            this.delayMs = delayMs;
            this.callback = callback;
            openedAt = Quasar.Global.Timer.DefaultTimer.TotalTime;
            switch (options)
            {
                case DialogOptions.YesNo: Answers = new[] { DialogResult.Yes, DialogResult.No }; break;
                case DialogOptions.OkCancel: Answers = new[] { DialogResult.Ok, DialogResult.Cancel }; break;
                default: Answers = new[] { DialogResult.Ok }; break;
            }
        }

        internal void Update()
        {
            if (Quasar.Global.Timer.DefaultTimer.TotalTime - openedAt < delayMs)
                return;
            if (InputManager.MenuLeftRepeat() || InputManager.MenuUpRepeat())
                Chosen = Math.Max(0, Chosen - 1);
            if (InputManager.MenuRightRepeat() || InputManager.MenuDownRepeat())
                Chosen = Math.Min(Answers.Length - 1, Chosen + 1);
            if (InputManager.MenuInteract())
                Pick(Answers[Chosen]);
            else if (InputManager.MenuCancel() && Answers.Length > 1)
                Pick(Answers[1]);
        }

        /// <summary>The dialog closes before the callback runs, so the callback may open another.</summary>
        void Pick(DialogResult result)
        {
            layout.CloseDialog();
            if (callback != null)
                callback(result, PlayerIndex.One);
        }
    }

    public class ButtonInstructions : Control
    {
        internal readonly List<KeyValuePair<InputManager.MenuInputCodes, string>> Instructions = new List<KeyValuePair<InputManager.MenuInputCodes, string>>();

        public ButtonInstructions(Layout layout) { }

        public override string ControlType { get { return "ButtonInstructions"; } }

        public void AddInstructions(InputManager.MenuInputCodes code, string text)
        {
            Instructions.Add(new KeyValuePair<InputManager.MenuInputCodes, string>(code, text));
        }
    }

    public class InteractiveControl : Control
    {
        protected InteractiveControl(Layout layout)
        {
            Layout = layout;
        }

        public Layout Layout { get; private set; }

        public virtual bool CheckClick(ClickType type, Vector2 position) { return false; }
    }
}

namespace Quasar.GUI.Controls.GroupControls
{
    public enum GroupNavigateMode { Vertical, Horizontal }

    public enum GroupHorizontalLayoutMode { AlignItemsToLeft, AlignItemsToCenter }

    public class GroupConfiguration
    {
        public bool Loop { get; set; }
        public GroupNavigateMode NavigateMode { get; set; }
        public Vector2 Position { get; set; }
        public float Margin { get; set; }
        public GroupHorizontalLayoutMode HorizontalMode { get; set; }
    }

    public class GroupConfigurationManager
    {
        static readonly GroupConfigurationManager config = new GroupConfigurationManager();
        readonly Dictionary<string, GroupConfiguration> byId = new Dictionary<string, GroupConfiguration>();

        public static GroupConfigurationManager Config { get { return config; } }

        public void AddConfig(string groupId, GroupConfiguration configuration) { byId[groupId] = configuration; }

        internal GroupConfiguration Get(string groupId)
        {
            GroupConfiguration c;
            return byId.TryGetValue(groupId ?? "", out c) ? c : null;
        }
    }

    public class GroupControl : Control
    {
        internal Group Group;
    }

    public class Button : GroupControl
    {
        readonly Layout layout;

        internal Button(Layout layout, string id, string text)
        {
            this.layout = layout;
            ControlId = id;
            Text = text;
        }

        public override string ControlType { get { return "Button"; } }
        public string Text { get; private set; }
        public Vector2 Size { get { return layout.Template.GetButtonSize(this); } }

        /// <summary>Focused: the active control of the layout's focused group.</summary>
        public bool Focused
        {
            get { return Group != null && Group.Active == this && layout.FocusGroup == Group && !layout.IsDialogShown; }
        }

        public event Action<Button, PlayerIndex> OnInteraction;

        internal void RaiseInteraction(PlayerIndex player)
        {
            if (OnInteraction != null)
                OnInteraction(this, player);
        }
    }

    public class Selector : Button
    {
        readonly bool wraps;
        readonly List<KeyValuePair<int, string>> options = new List<KeyValuePair<int, string>>();
        int index;

        internal Selector(Layout layout, string id, string text, bool wraps)
            : base(layout, id, text)
        {
            this.wraps = wraps;
        }

        public override string ControlType { get { return "Selector"; } }

        public event Action<Selector, int, string> OnChange;

        public void addOption(int value, string label) { options.Add(new KeyValuePair<int, string>(value, label)); }

        public int CurrentOption
        {
            get { return options.Count == 0 ? 0 : options[index].Key; }
            set
            {
                int i = options.FindIndex(o => o.Key == value);
                if (i >= 0)
                    index = i;
            }
        }

        public string CurrentOptionValue { get { return options.Count == 0 ? "" : options[index].Value; } }
        public bool CanSelectPrevious { get { return options.Count > 1 && (wraps || index > 0); } }
        public bool CanSelectNext { get { return options.Count > 1 && (wraps || index < options.Count - 1); } }

        internal void Step(int delta)
        {
            if (delta < 0 ? !CanSelectPrevious : !CanSelectNext)
                return;
            index = (index + delta + options.Count) % options.Count;
            if (OnChange != null)
                OnChange(this, CurrentOption, CurrentOptionValue);
        }
    }

    public class Group : Control
    {
        readonly Layout layout;
        internal readonly List<GroupControl> Items = new List<GroupControl>();
        GroupControl active;
        internal Element Node;

        public Group(Layout layout) { this.layout = layout; }

        public void SetId(string id) { ControlId = id; }
        public string Id { get { return ControlId; } }
        internal int Count { get { return Items.Count; } }

        public event Func<Group, PlayerIndex, bool> OnCancel;

        public GroupControl ActiveControl
        {
            set { active = value; }
        }

        internal GroupControl Active
        {
            get { return active != null && Items.Contains(active) ? active : (Items.Count > 0 ? Items[0] : null); }
        }

        internal void Add(GroupControl control)
        {
            control.Group = this;
            control.OwnerLayout = layout;
            Items.Add(control);
            if (layout.Scene != null && layout.Controls.Contains(this))
                layout.Scene.AddGroupControl(this, control);
        }

        internal GroupControl Find(string id) { return Items.Find(c => c.ControlId == id); }

        internal void RemoveControl(Control control)
        {
            GroupControl focused = Active;
            if (Items.Remove(control as GroupControl) && focused == control)
                active = null;
        }

        /// <summary>Moves the focus; a group whose configuration loops wraps round.</summary>
        internal void Move(int delta)
        {
            int i = Items.IndexOf(Active) + delta;
            GroupConfiguration config = GroupConfigurationManager.Config.Get(Id);
            if (config != null && config.Loop)
                i = (i + Items.Count) % Items.Count;
            if (i >= 0 && i < Items.Count)
                active = Items[i];
        }

        internal bool RaiseCancel(PlayerIndex player)
        {
            bool handled = false;
            if (OnCancel != null)
                foreach (Func<Group, PlayerIndex, bool> handler in OnCancel.GetInvocationList())
                    handled |= handler(this, player);
            return handled;
        }
    }
}
