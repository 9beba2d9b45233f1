// Stand-in for the phone's screen and touch: a text screen. On every change of page, popup, dialog or
// menu it prints what is shown: the page (type, title; a menu or tabbed page, then the page shown in
// it; a tab by its title, else its page's class), each visible element with its x:Name, kind and text
// or value, the menu of a flyout page, the top popup (Rg.Plugins.Popup's PopupStack) and the dialog.
// Toasts and screens opened over the app are printed as notices. It takes the commands
//   show | tap NAME|TEXT | type NAME TEXT | pick NAME INDEX|TEXT | check NAME | toggle NAME | back | menu
//   | answer BUTTON [TEXT] | quit
// from standard input (Run) or from tests (Command). It also sends Appearing/Disappearing to pages as
// they are shown and hidden, and enables them on the platform, which Forms leaves to the renderers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace StandIn
{
    public static class Screen
    {
        /// <summary>Something on the screen a command can act on.</summary>
        class Item
        {
            public object Target;
            public string Name;
            public string Kind;
            public string Text;
        }

        static readonly object subscriber = new object();
        static readonly List<object> dialogs = new List<object>();
        static List<Page> shown = new List<Page>();
        static Activity activity;
        static string signature;

        /// <summary>Where the screen prints; standard output unless a test sets it.</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        static Screen()
        {
            UiThread.Idle += Sync;
            UiThread.Crashed += e => Print("[crash] " + e);
            Phone.Notice += Print;
        }

        /// <summary>Plays the launcher starting the activity: its OnCreate runs on the UI thread.</summary>
        public static void Launch<T>() where T : Activity, new() => UiThread.Post(() => new T().Create(null));

        /// <summary>Runs a command on the UI thread, as a touch would.</summary>
        public static void Command(string line) => UiThread.Post(() => Execute(line));

        /// <summary>What the screen shows now.</summary>
        public static string Text => UiThread.Invoke(Render);

        /// <summary>The phone launching the activity, with the screen on standard output and the
        /// commands from standard input; returns when the app quits or crashes.</summary>
        public static void Run<T>() where T : Activity, new()
        {
            Launch<T>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                    Command(line);
                UiThread.Quit();
            }) { IsBackground = true }.Start();
            UiThread.Loop();
        }

        internal static void Load(Activity loading, Application application)
        {
            activity = loading;
            shown = new List<Page>();
            dialogs.Clear();
            signature = null;
            // The dialogs of the app's pages come to the screen (again, when a test cleared the messages).
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) => Open(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) => Open(args));
            application.SendStart();
        }

        static void Print(string text)
        {
            lock (Out)
            {
                Out.WriteLine(text);
                Out.Flush();
            }
        }

        /// <summary>A dialog comes on the screen, on the UI thread.</summary>
        static void Open(object dialog)
        {
            if (!UiThread.IsCurrent)
            {
                UiThread.Post(() => Open(dialog));
                return;
            }
            dialogs.Add(dialog);
            Sync();
        }

        /// <summary>The pages on the screen: the top modal page or the main page, and the pages shown in it.</summary>
        static List<Page> Shown()
        {
            var pages = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main != null)
                AddShown(main.Navigation.ModalStack.LastOrDefault() ?? main, pages);
            return pages;
        }

        static void AddShown(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is NavigationPage navigation)
                AddShown(navigation.CurrentPage, pages);
            else if (page is MultiPage<Page> multi)
                AddShown(multi.CurrentPage, pages);
            else if (page is FlyoutPage flyout)
            {
                AddShown(flyout.Flyout, pages);
                AddShown(flyout.Detail, pages);
            }
        }

        static IReadOnlyList<Page> Popups() => PopupNavigation.Instance.PopupStack;

        static readonly HashSet<Picker> hooked = new HashSet<Picker>();

        /// <summary>As Android's picker renderer: a picker asked for focus (Focus(), even when it is
        /// hidden) opens its list, here an action sheet whose answer picks the item.</summary>
        static void HookPickers(Element element)
        {
            if (element is Picker picker && hooked.Add(picker))
                picker.FocusChangeRequested += (sender, e) =>
                {
                    if (!e.Focus)
                        return;
                    e.Result = true;
                    // Android's picker renderer opens a dialog with a scrolling number picker and
                    // OK and Cancel buttons. Here the list is an action sheet instead, and
                    // answering an item picks it at once.
                    var sheet = new ActionSheetArguments(picker.Title, "Cancel", null, picker.Items.ToArray());
                    sheet.Result.Task.ContinueWith(answer => UiThread.Post(() =>
                    {
                        if (picker.Items.Contains(answer.Result))
                            picker.SelectedIndex = picker.Items.IndexOf(answer.Result);
                    }));
                    Open(sheet);
                };
            foreach (var child in ((IElementController)element).LogicalChildren)
                HookPickers(child);
        }

        /// <summary>After each piece of work: pages that left the screen disappear, pages that came
        /// appear, and the screen is printed when what it shows changed.</summary>
        static void Sync()
        {
            var now = Shown();
            foreach (var page in shown.Where(p => !now.Contains(p)).Reverse().ToList())
                page.SendDisappearing();
            var coming = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (var page in coming)
            {
                page.IsPlatformEnabled = true;
                HookPickers(page);
            }
            foreach (var page in coming)
                page.SendAppearing();
            var flyout = now.OfType<FlyoutPage>().FirstOrDefault();
            var state = string.Join("|", now.Select(p => p.GetHashCode()))
                + "|" + string.Join("|", Popups().Select(p => p.GetHashCode()))
                + "|" + dialogs.Count + "|" + flyout?.IsPresented;
            if (state != signature && now.Count > 0)
            {
                signature = state;
                Print(Render());
            }
        }

        static string Render()
        {
            var text = new StringBuilder();
            var items = new List<Item>();
            var pages = Shown();
            var flyout = pages.OfType<FlyoutPage>().FirstOrDefault();
            var leaf = pages.LastOrDefault();
            if (leaf == null)
                return "(no page)";
            foreach (var page in pages.Where(p => p != leaf && (p is FlyoutPage || p is MultiPage<Page>)))
                text.AppendLine("== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
            text.AppendLine("== " + leaf.GetType().Name + (string.IsNullOrEmpty(leaf.Title) ? "" : " \"" + leaf.Title + "\""));
            var tabs = pages.OfType<MultiPage<Page>>().FirstOrDefault();
            if (tabs != null)
                text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "[" + TabText(c) + "]" : TabText(c))));
            var toolbar = pages.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + ToolText(t) + "]")));
            if (flyout != null)
            {
                text.AppendLine(flyout.IsPresented ? "menu:" : "menu: (closed)");
                if (flyout.IsPresented)
                    Describe(flyout.Flyout, flyout.Flyout, items, text);
                text.AppendLine("--");
            }
            Describe(leaf, leaf, items, text);
            var popup = Popups().LastOrDefault();
            if (popup != null)
            {
                text.AppendLine("-- popup " + popup.GetType().Name);
                Describe(popup, popup, items, text);
            }
            var dialog = dialogs.LastOrDefault();
            if (dialog is AlertArguments alert)
                text.AppendLine("-- alert \"" + alert.Title + "\": " + alert.Message + " " + Buttons(alert.Accept, alert.Cancel));
            else if (dialog is ActionSheetArguments sheet)
                text.AppendLine("-- action sheet \"" + sheet.Title + "\": " + Buttons(new[] { sheet.Destruction }.Concat(sheet.Buttons).Concat(new[] { sheet.Cancel }).ToArray()));
            else if (dialog is PromptArguments prompt)
                text.AppendLine("-- prompt \"" + prompt.Title + "\": " + prompt.Message + " " + Buttons(prompt.Accept, prompt.Cancel));
            return text.ToString().TrimEnd();
        }

        /// <summary>A tab's text: its page's title, or the page's class where it has none.</summary>
        static string TabText(Page tab) => string.IsNullOrEmpty(tab.Title) ? tab.GetType().Name : tab.Title;

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        /// <summary>The elements the user can touch now: the dialog's buttons aside, the top popup's,
        /// else the open menu's and the page's, the toolbar items and the tabs.</summary>
        static List<Item> Touchable()
        {
            var items = new List<Item>();
            var text = new StringBuilder();
            var pages = Shown();
            var popup = Popups().LastOrDefault();
            if (popup != null)
            {
                Describe(popup, popup, items, text);
                return items;
            }
            var flyout = pages.OfType<FlyoutPage>().FirstOrDefault();
            if (flyout != null && flyout.IsPresented)
                Describe(flyout.Flyout, flyout.Flyout, items, text);
            if (pages.Count > 0)
                Describe(pages.Last(), pages.Last(), items, text);
            foreach (var tool in pages.SelectMany(p => p.ToolbarItems))
                items.Add(new Item { Target = tool, Name = tool.StyleId, Kind = "ToolbarItem", Text = ToolText(tool) });
            foreach (var tabs in pages.OfType<MultiPage<Page>>())
                foreach (var tab in tabs.Children)
                    items.Add(new Item { Target = tab, Kind = "Tab", Text = TabText(tab) });
            return items;
        }

        /// <summary>Adds a line for each visible element under element, and it to the touchable items.</summary>
        static void Describe(Element element, Page page, List<Item> items, StringBuilder text, string indent = "  ")
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            var item = new Item { Target = element, Name = NameOf(element, page), Kind = element.GetType().Name };
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            bool show = item.Name != null || tappable;
            switch (element)
            {
                case Label label:
                    item.Text = label.Text ?? label.FormattedText?.ToString();
                    show = true;
                    break;
                case Button button:
                    var radio = button.GetType().GetProperty("Checked")?.GetValue(button) as bool?;
                    item.Text = (radio == null ? "" : radio.Value ? "(x) " : "( ) ") + button.Text + (button.IsEnabled ? "" : " (disabled)");
                    show = true;
                    break;
                case InputView input:
                    item.Text = string.IsNullOrEmpty(input.Text) ? "(" + input.Placeholder + ")" : input.Text;
                    show = true;
                    break;
                case Picker picker:
                    item.Text = (picker.SelectedIndex < 0 ? "(" + picker.Title + ") " : "")
                        + string.Join(" | ", picker.Items.Select((t, i) => i == picker.SelectedIndex ? "[" + t + "]" : t));
                    show = true;
                    break;
                case Switch toggle:
                    item.Text = toggle.IsToggled ? "on" : "off";
                    show = true;
                    break;
                case CheckBox check:
                    item.Text = check.IsChecked ? "[x]" : "[ ]";
                    show = true;
                    break;
                case ActivityIndicator busy:
                    item.Text = busy.IsRunning ? "busy" : null;
                    show = busy.IsRunning;
                    break;
                case WebView web:
                    item.Text = (web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html;
                    show = true;
                    break;
                case Image image:
                    item.Text = (image.Source as FileImageSource)?.File;
                    break;
                case ListView list:
                    show = true;
                    break;
                case Layout _:
                case Page _:
                    break;
                default:
                    var value = element.GetType().GetProperty("Text")?.GetValue(element) ?? element.GetType().GetProperty("Checked")?.GetValue(element);
                    item.Text = value is bool on ? (on ? "[x]" : "[ ]") : value?.ToString();
                    show |= value != null;
                    break;
            }
            if (show && !(element is Page))
            {
                items.Add(item);
                text.AppendLine(indent + (item.Name == null ? "" : item.Name + " ") + item.Kind
                    + (item.Text == null ? "" : ": " + item.Text) + (tappable ? " (tap)" : ""));
            }
            if (element is ListView listView)
            {
                var cells = listView.TemplatedItems;
                for (int i = 0; i < cells.Count; i++)
                {
                    var cell = cells[i];
                    var cellText = cell is TextCell textCell ? textCell.Text : null;
                    items.Add(new Item { Target = cell, Kind = "Item", Text = cellText });
                    text.AppendLine(indent + "  - " + (cellText ?? "item " + i));
                    if (cell is ViewCell viewCell)
                        Describe(viewCell.View, page, items, text, indent + "    ");
                }
            }
            else if (element is ContentPage content)
                Describe(content.Content, page, items, text, indent);
            else if (element is Layout layout)
                foreach (var child in ((ILayoutController)layout).Children)
                    Describe(child, page, items, text, indent);
        }

        /// <summary>The element's x:Name: its StyleId, else the page's field that holds it.</summary>
        static string NameOf(Element element, Page page)
        {
            if (element.StyleId != null)
                return element.StyleId;
            for (var type = page.GetType(); type != typeof(Page) && type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(page) == element)
                        return field.Name;
            return null;
        }

        static void Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var command = words[0];
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var parts = rest.Split(new[] { ' ' }, 2);
            var value = parts.Length > 1 ? parts[1] : "";
            switch (command)
            {
                case "":
                    return;
                case "show":
                    Print(Render());
                    return;
                case "back":
                    Back();
                    return;
                case "menu":
                    var flyout = Shown().OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null)
                        Print("no menu on the screen");
                    else
                        flyout.IsPresented = !flyout.IsPresented;
                    return;
                case "answer":
                    Answer(rest);
                    return;
            }
            if (dialogs.Count > 0)
            {
                Print("a dialog is open: answer it first");
                return;
            }
            var item = command == "type" || command == "pick" ? Find(parts[0]) : Find(rest);
            if (item == null)
            {
                Print("no " + (command == "type" || command == "pick" ? parts[0] : rest) + " on the screen");
                return;
            }
            switch (command)
            {
                case "tap":
                    Tap(item);
                    break;
                case "type":
                    TypeInto(item, value);
                    break;
                case "pick":
                    Pick(item, value);
                    break;
                case "check":
                case "toggle":
                    Flip(item);
                    break;
                default:
                    Print("commands: show, tap NAME|TEXT, type NAME TEXT, pick NAME INDEX|TEXT, check NAME, toggle NAME, back, menu, answer BUTTON [TEXT], quit");
                    break;
            }
        }

        /// <summary>The item named so, else the one whose text it is, else the only one whose text
        /// holds it, else the only one of that kind.</summary>
        /// <summary>A toolbar item's text, or its icon's file where it shows only an icon.</summary>
        static string ToolText(ToolbarItem tool) => string.IsNullOrEmpty(tool.Text) ? (tool.IconImageSource as FileImageSource)?.File : tool.Text;

        static Item Find(string key)
        {
            var items = Touchable();
            var found = items.FirstOrDefault(i => i.Name == key)
                ?? items.FirstOrDefault(i => i.Text?.Trim() == key);
            if (found != null)
                return found;
            var holding = items.Where(i => i.Text != null && i.Text.Contains(key)).ToList();
            if (holding.Count != 1)
                holding = items.Where(i => i.Kind == key).ToList();
            return holding.Count == 1 ? holding[0] : null;
        }

        static void Tap(Item item)
        {
            switch (item.Target)
            {
                case Button button when button.IsEnabled:
                    // Only Clicked is raised here. On Android a real touch on a button also raises
                    // Pressed and Released, so handlers of those events never run from a tap.
                    button.SendClicked();
                    return;
                case ImageButton imageButton when imageButton.IsEnabled:
                    imageButton.SendClicked();
                    return;
                case ToolbarItem tool:
                    ((IMenuItemController)tool).Activate();
                    return;
                case Page tab when tab.Parent is MultiPage<Page> tabs:
                    tabs.CurrentPage = tab;
                    return;
                case Switch _:
                case CheckBox _:
                    Flip(item);
                    return;
            }
            for (var element = item.Target as Element; element != null && !(element is Page); element = element.Parent)
            {
                if (element is VisualElement visual && !visual.IsEnabled)
                    break;
                if (element is Cell cell && cell.Parent is ListView list)
                {
                    list.NotifyRowTapped(list.TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                    return;
                }
                var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    // The first tap recognizer up the parent chain fires on a single tap, whatever
                    // its NumberOfTapsRequired says. Android's gesture handling fires only the
                    // recognizers whose tap count matches.
                    tap.SendTapped((View)element);
                    return;
                }
            }
            Print("nothing happens");
        }

        static void TypeInto(Item item, string text)
        {
            if (!(item.Target is InputView input) || !input.IsEnabled)
            {
                Print(item.Kind + " takes no typing");
                return;
            }
            // The whole text arrives in one change of Text, between one focus and one unfocus.
            // Android's entry renderers give Text one change per keystroke, so TextChanged
            // handlers here see no intermediate values.
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            input.Text = text;
            input.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        static void Pick(Item item, string choice)
        {
            var target = item.Target;
            var indexProperty = target.GetType().GetProperty("SelectedIndex");
            if (indexProperty == null)
            {
                Print(item.Kind + " has nothing to pick");
                return;
            }
            var choices = target is Picker picker ? picker.Items.Cast<object>()
                : (target.GetType().GetProperty("ItemsSource")?.GetValue(target) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
            int index = int.TryParse(choice, out var number) ? number : choices.Select(c => c?.ToString()).ToList().IndexOf(choice);
            if (index < 0)
                Print("no " + choice + " in " + item.Kind);
            else
                indexProperty.SetValue(target, index);
        }

        static void Flip(Item item)
        {
            var target = item.Target;
            var property = target is Switch ? target.GetType().GetProperty("IsToggled")
                : target.GetType().GetProperty("IsChecked") ?? target.GetType().GetProperty("Checked");
            if (property?.PropertyType != typeof(bool))
                Print(item.Kind + " has no check");
            else
                property.SetValue(target, !(bool)property.GetValue(target));
        }

        /// <summary>The back key: closes the dialog, else goes to the activity (its popups and pages).</summary>
        static void Back()
        {
            if (dialogs.Count > 0)
                Close(null);
            else
                activity?.OnBackPressed();
        }

        static void Answer(string answer)
        {
            var dialog = dialogs.LastOrDefault();
            var words = answer.Split(new[] { ' ' }, 2);
            if (dialog is AlertArguments alert && (answer == alert.Accept || answer == alert.Cancel))
                Close(answer == alert.Accept && alert.Accept != null);
            else if (dialog is ActionSheetArguments sheet && (answer == sheet.Cancel || answer == sheet.Destruction || sheet.Buttons.Contains(answer)))
                Close(answer);
            else if (dialog is PromptArguments prompt && (words[0] == prompt.Accept || answer == prompt.Cancel))
                Close(words[0] == prompt.Accept ? (words.Length > 1 ? words[1] : prompt.InitialValue ?? "") : null);
            else
                Print(dialog == null ? "no dialog on the screen" : "no button " + answer);
        }

        /// <summary>Closes the top dialog with the result; the back key gives false, the cancel button or null.</summary>
        static void Close(object result)
        {
            var dialog = dialogs.Last();
            dialogs.RemoveAt(dialogs.Count - 1);
            if (dialog is AlertArguments alert)
                alert.SetResult(result as bool? ?? false);
            else if (dialog is ActionSheetArguments sheet)
                sheet.SetResult(result as string ?? sheet.Cancel);
            else
                ((PromptArguments)dialog).SetResult(result as string);
        }
    }
}
