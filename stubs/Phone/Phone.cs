// Stand-in for the phone's screen, touch and native renderers: shows the visible page as text, taps and types by
// x:Name or visible text, shows alerts for answering, raises Appearing/Disappearing, and feeds the device stand-ins
// (camera, scanner, GPS, push, network). Commands come one per line; see Run.
using System;
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;

namespace Headless
{
    /// <summary>A mistake in a command (nothing by that name, a disabled button): printed as ERROR.</summary>
    public class PhoneException : Exception
    {
        public PhoneException(string message) : base(message) { }
    }

    /// <summary>An alert, action sheet, prompt or a picker's item list waiting for the user.</summary>
    public sealed class Dialog
    {
        public string Kind, Title, Message;
        public Element Owner;
        public List<string> Buttons;
        public Action<string> Answer;
        public bool Answered;
        public override string ToString() => $"{Kind} {Title}{(Message != null ? ": " + Message : "")} [{string.Join(" | ", Buttons)}]";
    }

    public sealed class Phone
    {
        static readonly object subscriber = new object();
        static readonly ConditionalWeakTable<object, View> itemViews = new ConditionalWeakTable<object, View>();
        static readonly ConditionalWeakTable<Element, object> rendered = new ConditionalWeakTable<Element, object>();
        /// <summary>The tooltip text the head's tooltip effect shows on an element, or null.</summary>
        public static Func<Element, string> Tooltip = element => null;
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300), Busy = TimeSpan.FromSeconds(1), Most = TimeSpan.FromSeconds(6);
        readonly TextWriter output;
        readonly UiSynchronizationContext context;
        readonly object printLock = new object();
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly HashSet<NavigationPage> hooked = new HashSet<NavigationPage>();
        StringBuilder printed;
        List<Page> visibleChain = new List<Page>();
        bool quit;

        public static Phone Current { get; private set; }
        public Dispatcher Dispatcher { get; } = new Dispatcher();
        public Application App { get; private set; }
        public IReadOnlyList<Dialog> OpenDialogs { get { lock (dialogs) return dialogs.Where(d => !d.Answered).ToList(); } }

        /// <summary>Forms.Init's part: the calling thread becomes the UI thread.</summary>
        public Phone(TextWriter output)
        {
            this.output = output;
            context = new UiSynchronizationContext(Dispatcher);
            HttpWatch.Start();
            AdoptThread();
            Current = this;
            // Opening a URI through Device only prints OPEN with the address here; no browser or
            // other app is launched, as it would be on a device.
            Device.PlatformServices = new PlatformServices(Dispatcher, uri => Print("OPEN " + uri));
            Device.Info = new PhoneDeviceInfo();
            // The idiom is always Phone and the flow direction always left-to-right here, whatever
            // the host, where a device reports its own.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Dispatcher.Crashed = Crash;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName);
            // What the platform's alert managers do: they listen for the pages' signals.
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) => Current.Open(new Dialog
            {
                Kind = "ALERT", Title = a.Title, Message = a.Message, Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                Answer = button => a.SetResult(a.Accept != null && button == a.Accept),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) => Current.Open(new Dialog
            {
                Kind = "ACTIONS", Title = a.Title, Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Concat(new[] { a.Cancel }).Where(b => b != null).ToList(),
                Answer = button => a.SetResult(button),
            }));
            // The answer is taken as the typed text, and the prompt's InitialValue, MaxLength and
            // keyboard are ignored; an answer equal to the Cancel label gives null, as tapping
            // Cancel would, so that exact text can never be entered.
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) => Current.Open(new Dialog
            {
                Kind = "PROMPT", Title = a.Title, Message = a.Message, Buttons = new List<string> { a.Accept, a.Cancel },
                Answer = text => a.SetResult(text == a.Cancel ? null : text),
            }));
            Xamarin.Essentials.Launcher.Opened -= LauncherOpened;
            Xamarin.Essentials.Launcher.Opened += LauncherOpened;
        }

        static void LauncherOpened(Uri uri) => Current.Print("OPEN " + uri);

        void Open(Dialog dialog)
        {
            lock (dialogs) dialogs.Add(dialog);
            Print(dialog.ToString());
        }

        /// <summary>Builds the app, starts it as the launcher would, and shows its first page.</summary>
        public void Start(Func<Application> createApp)
        {
            AdoptThread();
            App = createApp();
            new PlatformNavigation(App);
            App.SendStart();
            Settle(Most);
        }

        void AdoptThread()
        {
            Dispatcher.MainThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public void Print(string line)
        {
            lock (printLock)
            {
                printed?.AppendLine(line);
                output?.WriteLine(line);
                output?.Flush();
            }
        }

        void Crash(Exception e)
        {
            e = e is AggregateException || e is System.Reflection.TargetInvocationException ? e.GetBaseException() : e;
            Print($"CRASH {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
        }

        /// <summary>Reads commands until `quit` or the end of the input, keeping the UI thread running in between.</summary>
        public void Loop(TextReader input)
        {
            AdoptThread();
            while (!quit)
            {
                var read = Task.Run(() => input.ReadLine());
                while (!read.IsCompleted)
                {
                    try { Pump(); }
                    catch (Exception e) { Crash(e); }
                    Dispatcher.WaitForWork(TimeSpan.FromMilliseconds(50));
                }
                if (read.Result == null) return;
                Print("> " + read.Result);
                Run(read.Result);
            }
        }

        /// <summary>Runs one command line and returns what it printed.</summary>
        public string Run(string commandLine)
        {
            AdoptThread();
            lock (printLock) printed = new StringBuilder();
            try { Execute(commandLine.Trim()); }
            catch (PhoneException e) { Print("ERROR " + e.Message); }
            catch (Exception e) { Crash(e); }
            lock (printLock)
            {
                var text = printed.ToString();
                printed = null;
                return text;
            }
        }

        public string Screen() => Run("screen");

        void Execute(string line)
        {
            if (line == "" || line.StartsWith("#")) return;
            var (verb, rest) = Split(line);
            var (name, more) = Split(rest);
            switch (verb.ToLowerInvariant())
            {
                case "screen": Print(Dump()); return;
                case "tap": Tap(Find(rest, e => TapTarget(e) != null)); break;
                case "type": Type(name, more); break;
                case "pick": Pick(name, more); break;
                case "toggle":
                    var toggled = (Switch)Find(name, e => e is Switch);
                    Enabled(toggled);
                    toggled.IsToggled = !toggled.IsToggled;
                    break;
                case "row": Row(Find(name, e => e is ListView || e is ItemsView), int.Parse(more)); break;
                case "answer":
                    var dialog = OpenDialogs.FirstOrDefault() ?? throw new PhoneException("no alert is open");
                    if (dialog.Kind != "PROMPT" && !dialog.Buttons.Contains(rest)) throw new PhoneException($"the {dialog.Kind.ToLowerInvariant()} has no button \"{rest}\"");
                    dialog.Answered = true;
                    dialog.Answer(rest);
                    break;
                case "back":
                    var top = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                    // If the top page does not handle the back button and no modal page is open,
                    // nothing happens here, while on Android the app would be left.
                    if (!top.SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Count > 0)
                        App.MainPage.Navigation.PopModalAsync();
                    break;
                case "wait":
                    var seconds = double.Parse(rest, CultureInfo.InvariantCulture);
                    var end = Dispatcher.Now + TimeSpan.FromSeconds(seconds);
                    while (Dispatcher.FireNextTimer(end)) Settle(TimeSpan.FromSeconds(2));
                    Settle(TimeSpan.FromSeconds(Math.Max(seconds, Most.TotalSeconds)));
                    return;
                case "quit": quit = true; return;
                case "photo": CrossMedia.PhotoPath = rest == "" ? null : Path.GetFullPath(rest); return;
                case "scan":
                    var scanner = (ZXingScannerView)Find("ZXingScannerView:0", e => e is ZXingScannerView);
                    scanner.RaiseScanResult(new ZXing.Result(rest, null, null, ZXing.BarcodeFormat.QR_CODE));
                    break;
                case "gps": CrossGeolocator.SetPosition(double.Parse(name, CultureInfo.InvariantCulture), double.Parse(more, CultureInfo.InvariantCulture)); return;
                case "push": CrossFirebasePushNotification.Current.RaiseNotificationReceived(new Dictionary<string, object> { ["body"] = rest }); break;
                // The system reports network changes off the UI thread.
                case "network": Task.Run(() => CrossConnectivity.Current.SetConnected(rest == "on")).Wait(); break;
                case "sleep": App.SendSleep(); break;
                case "resume": App.SendResume(); break;
                default: throw new PhoneException("unknown command " + verb);
            }
            Settle(Most);
        }

        /// <summary>First word (or "quoted words") and the rest.</summary>
        static (string, string) Split(string s)
        {
            s = s.Trim();
            if (s.StartsWith("\"") && s.IndexOf('"', 1) > 0)
                return (s.Substring(1, s.IndexOf('"', 1) - 1), s.Substring(s.IndexOf('"', 1) + 1).Trim());
            var space = s.IndexOf(' ');
            return space < 0 ? (s, "") : (s.Substring(0, space), s.Substring(space + 1).Trim());
        }

        #region Settling: the UI thread's work, page changes, waiting for the app's I/O
        /// <summary>Runs queued work, marks pages as shown (which releases queued alerts) and raises Appearing/Disappearing.</summary>
        int Pump()
        {
            int work = Dispatcher.RunPending();
            if (App?.MainPage == null) return work;
            foreach (var page in new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack).SelectMany(AllPages))
            {
                if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
                if (page is NavigationPage navigation && hooked.Add(navigation))
                    ((INavigationPageController)navigation).PopRequested += (sender, e) => e.Page.SendDisappearing();
            }
            var chain = VisibleChain();
            if (!chain.SequenceEqual(visibleChain))
            {
                foreach (var gone in Enumerable.Reverse(visibleChain).Where(p => !chain.Contains(p))) gone.SendDisappearing();
                var previous = visibleChain;
                visibleChain = chain;
                foreach (var come in chain.Where(p => !previous.Contains(p))) come.SendAppearing();
                Print("PAGE " + chain.Last().GetType().Name);
                work++;
            }
            if (work > 0) Render();
            return work;
        }

        /// <summary>Pumps until nothing has happened for a while (or, on a page that updates itself without end, such as the
        /// telemetry, for <see cref="Busy"/>), no HTTP request is in flight and no async handler is still running (unless it
        /// waits on an alert), at most <paramref name="most"/>.</summary>
        void Settle(TimeSpan most)
        {
            var watch = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            if (App?.MainPage != null) Render();
            while (watch.Elapsed < most)
            {
                if (Pump() > 0) { lastWork = watch.Elapsed; continue; }
                if ((watch.Elapsed - lastWork >= Quiet || watch.Elapsed >= Busy) && Volatile.Read(ref HttpWatch.InFlight) <= 0 && (Volatile.Read(ref Dispatcher.Outstanding) <= 0 || OpenDialogs.Any())) return;
                Dispatcher.WaitForWork(TimeSpan.FromMilliseconds(50));
            }
        }

        /// <summary>What the native renderers do for every element, shown or hidden: answer focus and scroll requests, and
        /// give a carousel the view of its item at Position.</summary>
        void Render()
        {
            foreach (var element in new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack).SelectMany(p => Visible(p, true)).ToList())
            {
                if (element is CarouselView carousel && Items(carousel).ElementAtOrDefault(carousel.Position) is View shown && !carousel.VisibleViews.SequenceEqual(new[] { shown }))
                {
                    carousel.VisibleViews.Clear();
                    carousel.VisibleViews.Add(shown);
                }
                if (rendered.TryGetValue(element, out _)) continue;
                rendered.Add(element, null);
                if (element is VisualElement visual) visual.FocusChangeRequested += (sender, e) => FocusRequested(visual, e);
                // The requested position is applied at once and ScrollFinished is sent right
                // after, even when the request asks for animation, which a device would play
                // first.
                if (element is ScrollView scroll) scroll.ScrollToRequested += (sender, e) => Dispatcher.Post(() =>
                {
                    var point = e.Mode == ScrollToMode.Element ? scroll.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
                    scroll.SetScrolledPosition(point.X, point.Y);
                    scroll.SendScrollFinished();
                });
            }
        }

        /// <summary>Focus asked for by code: the element takes it, and a picker opens its item list; unfocus closes the list.</summary>
        void FocusRequested(VisualElement element, VisualElement.FocusRequestArgs e)
        {
            e.Result = true;
            Focus(element, e.Focus);
            foreach (var open in OpenDialogs.Where(d => d.Owner == element)) open.Answered = true;
            if (e.Focus && element is Picker picker)
                Open(new Dialog
                {
                    Kind = "PICKER", Title = picker.Title, Owner = picker, Buttons = picker.Items.Concat(new[] { "Cancel" }).ToList(),
                    Answer = item =>
                    {
                        if (picker.Items.Contains(item)) picker.SelectedIndex = picker.Items.IndexOf(item);
                        Focus(picker, false);
                    },
                });
        }

        static IEnumerable<Page> AllPages(Page root) => new[] { root }.Concat(root.LogicalChildren.OfType<Page>().SelectMany(AllPages));

        Page Root => App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;

        /// <summary>Root-to-leaf chain of the pages the user is looking at.</summary>
        List<Page> VisibleChain()
        {
            var chain = new List<Page>();
            for (var page = Root; page != null; page = page is NavigationPage n ? n.CurrentPage : page is MultiPage<Page> m ? m.CurrentPage : null)
                chain.Add(page);
            return chain;
        }
        #endregion

        #region What is on screen
        /// <summary>Everything shown, in screen order: pages, toolbar items, views, list rows, carousel items, map pins.</summary>
        static IEnumerable<Element> Visible(Element element, bool hidden = false)
        {
            if (element == null || element is VisualElement v && !v.IsVisible && !hidden) yield break;
            yield return element;
            if (element is Page page && !(element is NavigationPage))
                foreach (var item in page.ToolbarItems) yield return item;
            foreach (var child in Children(element))
                foreach (var e in Visible(child, hidden)) yield return e;
        }

        static IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case NavigationPage n: return new[] { n.CurrentPage };
                case MultiPage<Page> m: return new[] { m.CurrentPage };
                case ContentPage c: return new[] { c.Content };
                case ListView l: return Rows(l).Select(r => r.cell);
                case ItemsView i: return Items(i);
                case ViewCell c: return new[] { c.View };
                case Map m: return m.Pins;
                case Layout l: return ((ILayoutController)l).Children;
                default: return Enumerable.Empty<Element>();
            }
        }

        /// <summary>A ListView's cells as its renderer gets them; index -1 marks a group header.</summary>
        static IEnumerable<(Cell cell, int group, int index)> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled)
            {
                for (int i = 0; i < items.Count; i++) yield return (items[i], -1, i);
                yield break;
            }
            for (int g = 0; g < items.Count; g++)
            {
                var group = items.GetGroup(g);
                yield return (group.HeaderContent, g, -1);
                for (int i = 0; i < group.Count; i++) yield return (group[i], g, i);
            }
        }

        /// <summary>What a CollectionView/CarouselView renderer does per item: template, binding context, logical child.</summary>
        static IEnumerable<Element> Items(ItemsView view)
        {
            foreach (var item in view.ItemsSource ?? new object[0])
            {
                if (item == null || view.ItemTemplate == null) continue;
                if (!itemViews.TryGetValue(item, out var shown) || shown.Parent != view)
                {
                    var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                    shown = (View)template.CreateContent();
                    shown.BindingContext = item;
                    view.AddLogicalChild(shown);
                    itemViews.AddOrUpdate(item, shown);
                }
                yield return shown;
            }
        }

        static IEnumerable<string> Texts(Element element) => new[]
        {
            (element as Label)?.Text ?? (element as Label)?.FormattedText?.ToString(), (element as Button)?.Text, (element as MenuItem)?.Text,
            ((element as ImageButton)?.Source as FileImageSource)?.File, ((element as Image)?.Source as FileImageSource)?.File, ((element as Button)?.ImageSource as FileImageSource)?.File, (element as Pin)?.Label, (element as Entry)?.Placeholder, (element as Editor)?.Placeholder, (element as Picker)?.Title, (element as TextCell)?.Text,
        }.Where(t => !string.IsNullOrEmpty(t));

        string Dump()
        {
            var all = Visible(Root).ToList();
            var text = new StringBuilder();
            void Walk(Element element, int depth)
            {
                if (element is VisualElement v && !v.IsVisible) return;
                var line = Describe(element, all);
                if (line != null) text.Append(' ', 2 * depth++).AppendLine(line);
                if (element is ListView list)
                {
                    int n = 0;
                    foreach (var (cell, group, index) in Rows(list))
                        text.Append(' ', 2 * depth).AppendLine((index < 0 ? "group: " : $"row {n++}: ") + Summary(cell, all));
                }
                else if (element is ItemsView items)
                {
                    int n = 0;
                    foreach (var item in Items(items))
                    {
                        text.Append(' ', 2 * depth).AppendLine($"item {n}{(items is CarouselView carousel && carousel.Position == n ? " (shown)" : "")}:");
                        n++;
                        Walk(item, depth + 1);
                    }
                }
                else
                    foreach (var child in Children(element)) Walk(child, depth);
            }
            Walk(Root, 0);
            foreach (var dialog in OpenDialogs) text.AppendLine(dialog + " (open)");
            return text.ToString().TrimEnd();
        }

        static string Summary(Element row, List<Element> all) => string.Join(" | ", Visible(row).Select(e => Describe(e, all)).Where(d => d != null));

        static string Describe(Element element, List<Element> all)
        {
            string quoted(string s) => "\"" + s + "\"";
            string line;
            switch (element)
            {
                case Page p: line = $"[{p.GetType().Name}]" + (string.IsNullOrEmpty(p.Title) ? "" : " " + quoted(p.Title)); break;
                case Label l when !string.IsNullOrEmpty(l.Text ?? l.FormattedText?.ToString()) || !string.IsNullOrEmpty(l.StyleId ?? l.AutomationId):
                    line = "Label " + quoted(l.Text ?? l.FormattedText?.ToString()); break;
                case Entry e: line = $"Entry {quoted(e.IsPassword ? new string('*', e.Text?.Length ?? 0) : e.Text)} placeholder={quoted(e.Placeholder)}"; break;
                case Editor e: line = $"Editor {quoted(e.Text)} placeholder={quoted(e.Placeholder)}"; break;
                case Button b: line = "Button " + (string.IsNullOrEmpty(b.Text) ? (b.ImageSource as FileImageSource)?.File : quoted(b.Text)); break;
                case ImageButton b: line = "ImageButton " + Source(b.Source); break;
                case Switch s: line = "Switch " + (s.IsToggled ? "on" : "off"); break;
                case Picker p: line = $"Picker {quoted(p.Title)} = {quoted(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")} items: {string.Join(" | ", p.Items)}"; break;
                case TimePicker t: line = $"TimePicker {t.Time:hh\\:mm}"; break;
                case ActivityIndicator a when a.IsRunning: line = "ActivityIndicator running"; break;
                case ListView l: line = $"ListView ({Rows(l).Count(r => r.index >= 0)} rows)"; break;
                case CarouselView c: line = $"CarouselView ({c.ItemsSource?.Cast<object>().Count() ?? 0} items, position {c.Position})"; break;
                case ItemsView i: line = $"{i.GetType().Name} ({i.ItemsSource?.Cast<object>().Count() ?? 0} items)"; break;
                case TextCell c: line = quoted(c.Text) + (string.IsNullOrEmpty(c.Detail) ? "" : " " + quoted(c.Detail)); break;
                case ToolbarItem t: line = "ToolbarItem " + quoted(t.Text); break;
                case Pin p: line = $"Pin {quoted(p.Label)} {p.Address}"; break;
                case ZXingScannerView z: line = "Scanner " + (z.IsScanning ? "scanning" : "off"); break;
                case Map _: line = "Map"; break;
                case WebView w: line = "WebView " + quoted(w.Source is HtmlWebViewSource h ? Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(h.Html ?? "", "<(script|style|head)[^>]*>.*?</\\1>|<[^>]*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase)), "\\s+", " ").Trim() : (w.Source as UrlWebViewSource)?.Url); break;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): line = "Tappable " + v.GetType().Name + (v is Image tapped ? " " + Source(tapped.Source) : ""); break;
                case Image i when !string.IsNullOrEmpty(Source(i.Source)): line = "Image " + Source(i.Source); break;
                default: return null;
            }
            if (Tooltip(element) is string tip && tip != "") line += " tooltip=" + quoted(tip);
            if (element is VisualElement ve && !ve.IsEnabled) line += " (disabled)";
            var names = new[] { element.StyleId, (element as VisualElement)?.AutomationId }.Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
            if (names.Count == 0 && !Texts(element).Any() && !(element is Page))
                names.Add(element.GetType().Name + ":" + all.Where(e => e.GetType() == element.GetType()).ToList().IndexOf(element));
            return line + string.Concat(names.Select(n => " #" + n));
        }

        static string Source(ImageSource source) => source is FileImageSource f ? f.File : source is UriImageSource u ? u.Uri?.ToString() : source == null ? null : "(picture)";

        /// <summary>A shown element by x:Name/StyleId/AutomationId, visible text, or Type:N (the N-th shown of that type).</summary>
        Element Find(string target, Func<Element, bool> fits)
        {
            var all = Visible(Root).ToList();
            var ofType = target.Split(':');
            var found = all.Where(fits).FirstOrDefault(e => e.StyleId == target || (e as VisualElement)?.AutomationId == target)
                ?? all.OfType<Page>().Select(p => p.FindByName(target) as Element).FirstOrDefault(e => e != null && all.Contains(e) && fits(e))
                ?? all.Where(fits).FirstOrDefault(e => Texts(e).Contains(target))
                ?? all.Where(fits).FirstOrDefault(e => Texts(e).Any(t => string.Equals(t.Trim(), target, StringComparison.OrdinalIgnoreCase)))
                ?? (ofType.Length == 2 && int.TryParse(ofType[1], out var n) ? all.Where(e => e.GetType().Name == ofType[0]).Where(fits).ElementAtOrDefault(n) : null);
            return found ?? throw new PhoneException($"nothing {(all.Any(e => Texts(e).Contains(target) || e.StyleId == target) ? "usable here" : "shown")} is called \"{target}\"");
        }
        #endregion

        #region Touch
        /// <summary>What a touch on the element reaches: the element or the nearest container that handles taps.</summary>
        static Element TapTarget(Element element)
        {
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is Button || e is ImageButton || e is MenuItem || e is Pin || e is Cell && e.Parent is ListView || e is View && e.Parent is ItemsView
                    || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return e;
            return null;
        }

        static void Enabled(Element element)
        {
            if (element is VisualElement v && !v.IsEnabled || element is MenuItem m && !m.IsEnabled)
                throw new PhoneException($"\"{Texts(element).FirstOrDefault() ?? element.StyleId ?? element.GetType().Name}\" is disabled");
        }

        void Tap(Element element)
        {
            var target = TapTarget(element);
            Enabled(target);
            switch (target)
            {
                case Button b: b.SendPressed(); b.SendReleased(); b.SendClicked(); break;
                case IButtonController b: b.SendPressed(); b.SendReleased(); b.SendClicked(); break;
                case MenuItem m: ((IMenuItemController)m).Activate(); break;
                case Pin p: p.RaiseInfoWindowClicked(); break;
                case Cell c: TapRow((ListView)c.Parent, Rows((ListView)c.Parent).First(r => r.cell == c)); break;
                // An item's root view is taken as a selection before any tap gesture on that same
                // view, so such a gesture is never raised here, and on a list whose SelectionMode
                // is None the tap is an error rather than the nothing a device does.
                case View v when v.Parent is ItemsView items: Select(items, v.BindingContext); break;
                case View v: foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v); break;
            }
        }

        static void TapRow(ListView list, (Cell cell, int group, int index) row)
        {
            if (row.group < 0) list.NotifyRowTapped(row.index, row.cell);
            else list.NotifyRowTapped(row.group, row.index, row.cell);
        }

        void Row(Element list, int n)
        {
            Enabled(list);
            if (list is ListView listView)
            {
                var rows = Rows(listView).Where(r => r.index >= 0).ToList();
                TapRow(listView, n < rows.Count ? rows[n] : throw new PhoneException($"the list has no row {n}"));
            }
            else
                Select((ItemsView)list, ((ItemsView)list).ItemsSource?.Cast<object>().ElementAtOrDefault(n) ?? throw new PhoneException($"the list has no item {n}"));
        }

        static void Select(ItemsView view, object item)
        {
            switch (view)
            {
                case CarouselView carousel:
                    carousel.Position = carousel.ItemsSource.Cast<object>().ToList().IndexOf(item);
                    carousel.CurrentItem = item;
                    break;
                case SelectableItemsView s when s.SelectionMode == SelectionMode.Single: s.SelectedItem = item; break;
                case SelectableItemsView s when s.SelectionMode == SelectionMode.Multiple: s.SelectedItems.Add(item); break;
                default: throw new PhoneException("the list's items cannot be selected");
            }
        }

        void Focus(VisualElement element, bool focused) => ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        /// <summary>Focus, the text (cut at MaxLength, as the keyboard does), focus leaves.</summary>
        void Type(string name, string text)
        {
            var input = (InputView)Find(name, e => e is InputView);
            Enabled(input);
            if (input.IsReadOnly) throw new PhoneException($"\"{name}\" is read-only");
            Focus(input, true);
            // The text is set in one assignment, so TextChanged is raised once for the whole text,
            // unlike typing on a device, which changes it a character at a time.
            input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
            Focus(input, false);
        }

        /// <summary>Opens the picker (or takes the item list the app opened), chooses the item by its text or index, closes it;
        /// a time picker takes the time as HH:MM.</summary>
        void Pick(string name, string item)
        {
            var open = OpenDialogs.FirstOrDefault(d => d.Owner != null && (d.Owner.StyleId == name || ((VisualElement)d.Owner).AutomationId == name));
            var element = open?.Owner ?? Find(name, e => e is Picker || e is TimePicker);
            Enabled(element);
            if (element is TimePicker time)
            {
                Focus(time, true);
                time.Time = TimeSpan.Parse(item, CultureInfo.InvariantCulture);
                Focus(time, false);
                return;
            }
            var picker = (Picker)element;
            var index = picker.Items.IndexOf(item);
            if (index < 0 && (!int.TryParse(item, out index) || index < 0 || index >= picker.Items.Count))
                throw new PhoneException($"the picker has no item \"{item}\"");
            open = OpenDialogs.FirstOrDefault(d => d.Owner == picker);
            if (open != null)
            {
                open.Answered = true;
                open.Answer(picker.Items[index]);
                return;
            }
            Focus(picker, true);
            picker.SelectedIndex = index;
            Focus(picker, false);
        }
        #endregion
    }
}
