/*
 * A GTK panel that lets the user narrow which records get labels. Depending on the label source,
 * it shows one of three views: an operation summary, free-text, group and barcode filters with a
 * type-ahead picker, or an order entry row. All input is written into the shared
 * LabelSearchCriteria `filter` and the `pickedNames` map. Every change ends in RaiseChanged, which
 * recounts matching rows through QueryRows and then fires Changed. The `resetting` flag mutes
 * widget handlers while the panel rewrites its own widgets, and both text entries are debounced by
 * 300 ms GLib timeouts.
 */
using Warehouse.Business;
using Warehouse.Business.Labels;using Localization;using System.Collections.Generic;using System.Linq;namespace LabelPrinting{public partial class LabelPickerPanel:Gtk.Box{Warehouse.Business.Labels.LabelSource source;bool resetting;private readonly Gtk.Box operationBox;private readonly Gtk.Label lblOperation;private readonly Gtk.Button btnItems;private readonly Gtk.Label lblSourceHint;private readonly Gtk.Box itemsBox;private readonly Gtk.Entry txtText;private readonly Gtk.ComboBoxText cboGroup;private readonly Gtk.CheckButton chkBarcode;private readonly Gtk.Label lblPickCaption;private readonly Gtk.Entry txtPick;private readonly Gtk.Box ordersBox;private readonly Gtk.Entry txtOrder;private readonly Gtk.Label lblOrderError;private readonly Gtk.Box pickResults;private readonly Gtk.FlowBox pickedChips;private readonly Gtk.Box pickedHeader;private readonly Gtk.Label lblPicked;private readonly Gtk.Label lblCount;private uint textTimer,pickTimer;public event System.EventHandler? Changed;readonly LabelSearchCriteria filter=new LabelSearchCriteria();readonly Dictionary<long,string?>pickedNames=new Dictionary<long,string?>();long[]groupIds={0};
/// <summary>
/// Widgets are appended top to bottom in display order. The closing RefreshInputs, UpdateVisibility
/// and UpdateCount calls set up the initial state for the default source value without firing
/// Changed. Combo repopulation inside RefreshInputs sets `resetting`, so the already attached
/// OnGroupChanged ignores it.
/// </summary>
public LabelPickerPanel():base(Gtk.Orientation.Vertical,6){MarginStart=MarginEnd=MarginTop=MarginBottom=8;operationBox=new Gtk.Box(Gtk.Orientation.Vertical,4){Visible=false};lblOperation=new Gtk.Label{Xalign=0,Wrap=true};btnItems=new Gtk.Button{Label=Translator.GetString(StringTable.CachedString183()),Halign=Gtk.Align.Start};btnItems.Clicked+=OnItemsClicked;operationBox.Append(lblOperation);operationBox.Append(btnItems);Append(operationBox);lblSourceHint=new Gtk.Label{Name=StringTable.CachedString184(),Xalign=0,Wrap=true,Visible=false};Append(lblSourceHint);itemsBox=new Gtk.Box(Gtk.Orientation.Vertical,6);Append(itemsBox);txtText=new Gtk.Entry{Name=StringTable.CachedString185()};txtText.Changed+=OnTextChanged;itemsBox.Append(CreateCaption(Translator.GetString(StringTable.CachedString186())));itemsBox.Append(txtText);cboGroup=new Gtk.ComboBoxText{Name=StringTable.CachedString187()};cboGroup.Changed+=OnGroupChanged;itemsBox.Append(CreateCaption(Translator.GetString(StringTable.CachedString126())));itemsBox.Append(cboGroup);chkBarcode=new Gtk.CheckButton{Label=Translator.GetString(StringTable.CachedString188()),Name=StringTable.CachedString189()};chkBarcode.Toggled+=OnBarcodeToggled;itemsBox.Append(chkBarcode);itemsBox.Append(new Gtk.Separator(Gtk.Orientation.Horizontal){MarginTop=6,MarginBottom=2});lblPickCaption=CreateCaption(string.Empty);itemsBox.Append(lblPickCaption);txtPick=new Gtk.Entry{Name=StringTable.CachedString190()};txtPick.Changed+=OnPickChanged;itemsBox.Append(txtPick);ordersBox=new Gtk.Box(Gtk.Orientation.Vertical,6){Visible=false};Append(ordersBox);ordersBox.Append(CreateCaption(Translator.GetString(StringTable.CachedString191())));Gtk.Box addRow=new Gtk.Box(Gtk.Orientation.Horizontal,6);txtOrder=new Gtk.Entry{Name=StringTable.CachedString192(),Hexpand=true,PlaceholderText=Translator.GetString(StringTable.CachedString153())};txtOrder.Activated+=OnOrderActivated;Gtk.Button btnAddOrder=new Gtk.Button{Label=Translator.GetString(StringTable.CachedString193()),Name=StringTable.CachedString194()};btnAddOrder.Clicked+=OnAddOrderClicked;addRow.Append(txtOrder);addRow.Append(btnAddOrder);ordersBox.Append(addRow);lblOrderError=new Gtk.Label{Name=StringTable.CachedString195(),Xalign=0,Wrap=true,Visible=false};lblOrderError.AddCssClass(StringTable.CachedString196());ordersBox.Append(lblOrderError);pickedHeader=new Gtk.Box(Gtk.Orientation.Horizontal,6){Visible=false,MarginTop=4};lblPicked=new Gtk.Label{Name=StringTable.CachedString197(),Xalign=0,Hexpand=true};Gtk.Button btnClear=new Gtk.Button{Label=Translator.GetString(StringTable.CachedString198()),HasFrame=false};btnClear.Clicked+=OnClearClicked;pickedHeader.Append(lblPicked);pickedHeader.Append(btnClear);Append(pickedHeader);pickedChips=new Gtk.FlowBox{SelectionMode=Gtk.SelectionMode.None,RowSpacing=4,ColumnSpacing=4,MaxChildrenPerLine=2};Append(pickedChips);pickResults=new Gtk.Box(Gtk.Orientation.Vertical,2){MarginTop=4};Append(pickResults);lblCount=new Gtk.Label{Name=StringTable.CachedString199(),Xalign=0,Wrap=true,MarginTop=8};Append(lblCount);RefreshInputs();UpdateVisibility();UpdateCount();}
/// <summary>
/// Count is the row total from the last UpdateCount, and 0 whenever the filter is empty. Filter
/// returns the same criteria instance the panel keeps mutating.
/// </summary>
public int Count{get;private set;}public LabelSearchCriteria Filter=>filter;
/// <summary>
/// UpdateCount calls this with the defaults, so the 2000 limit is also the threshold for its
/// capped-count message.
/// </summary>
public List<IDictionary<string,string>>QueryRows(bool includeAll=false,int limit=2000)=>LabelRowQuery.QueryRows(source,filter,includeAll,limit);
/// <summary>
/// Passing the current source returns early, with no reset and no Changed event.
/// </summary>
public void ChangeSource(Warehouse.Business.Labels.LabelSource newSource){if(newSource==source)return;source=newSource;ResetForSource();RaiseChanged();}
/// <summary>
/// The operation is captured before filter.Reset and restored after it, but only for Items and
/// Operation, the two sources that can display it.
/// </summary>
void ResetForSource(){Warehouse.Business.Operations.Operation? operation=source==(Warehouse.Business.Labels.LabelSource.Items)||source==(Warehouse.Business.Labels.LabelSource.Operation)?filter.Operation:null;
// `resetting` stays set while entries and the checkbox are cleared so their handlers neither write
// back into the filter nor raise Changed. Clearing the text still cancels any pending debounce
// timer, because the handlers remove it before checking the flag.
resetting=true;filter.Reset();filter.Operation=operation;pickedNames.Clear();txtText.Text=txtPick.Text=txtOrder.Text=string.Empty;chkBarcode.Active=false;RefreshInputs();resetting=false;lblOrderError.Visible=false;RefreshPickedChips();RefreshPickResults();UpdateVisibility();}
/// <summary>
/// Placeholders switch on whether the source is Partners. The combo is rebuilt with an all-groups
/// entry at index 0, and `ids` starts with 0 to match it, so `groupIds` stays parallel to combo
/// positions.
/// </summary>
void RefreshInputs(){bool partners=source==(Warehouse.Business.Labels.LabelSource.Partners);txtText.PlaceholderText=partners?Translator.GetString(StringTable.CachedString201()):Translator.GetString(StringTable.CachedString200());lblPickCaption.Text=Translator.GetString(StringTable.CachedString202());txtPick.PlaceholderText=partners?Translator.GetString(StringTable.CachedString204()):Translator.GetString(StringTable.CachedString203());bool wasResetting=resetting;resetting=true;cboGroup.RemoveAll();cboGroup.AppendText(Translator.GetString(StringTable.CachedString205()));List<long>ids=new List<long>{0};
// Only groups with Id above 0 are listed. For example, groups 5 and 9 give groupIds {0,5,9}, and
// picking index 2 filters on group 9. Setting Active to 0 fires OnGroupChanged, which is ignored
// here; restoring `wasResetting` keeps a caller that is already resetting in that mode.
foreach((long groupId,string? groupName)in partners?from g in Warehouse.Business.Entities.PartnersGroup.GetAllFlat()where g.Id>0 select(g.Id,g.Name):from g in Warehouse.Business.Entities.ItemsGroup.GetAllFlat()where g.Id>0 select(g.Id,g.Name)){cboGroup.AppendText(groupName??string.Empty);ids.Add(groupId);}groupIds=ids.ToArray();cboGroup.Active=0;resetting=wasResetting;}
/// <summary>
/// The operation view takes priority over the item filters whenever an operation is set and the
/// source is Items or Operation.
/// </summary>
void UpdateVisibility(){bool showOperation=filter.Operation!=null&&(source==Warehouse.Business.Labels.LabelSource.Items||source==Warehouse.Business.Labels.LabelSource.Operation);
// btnItems exists only for Items, where clicking it calls ShowOperation(null) to return to the
// filters.
operationBox.Visible=showOperation;btnItems.Visible=source==Warehouse.Business.Labels.LabelSource.Items;itemsBox.Visible=!showOperation&&(source==(Warehouse.Business.Labels.LabelSource.Items)||source==(Warehouse.Business.Labels.LabelSource.Partners));
chkBarcode.Visible=source==Warehouse.Business.Labels.LabelSource.Items;ordersBox.Visible=source==(Warehouse.Business.Labels.LabelSource.CashOrder)&&LabelSources.IsAvailable(source);
// The Operation source with no operation gets a prompt. Otherwise, an unavailable source shows its
// display text, and the label hides when there is no hint.
string? hint=null;if(!showOperation&&source==Warehouse.Business.Labels.LabelSource.Operation)hint=Translator.GetString(StringTable.CachedString206());else if(!LabelSources.IsAvailable(source))hint=LabelSources.GetDisplayText(source);lblSourceHint.Text=hint??string.Empty;lblSourceHint.Visible=hint!=null;}
/// <summary>
/// The count includes only detail lines with a positive ItemId: three details with one ItemId of 0
/// give 2, and null details give 0. A blank operation number is replaced by a translated fallback.
/// The label text is left untouched for a null operation.
/// </summary>
public void ShowOperation(Warehouse.Business.Operations.Operation? operation){filter.Operation=operation;UpdateVisibility();if(operation!=null){int count=operation.DetailsBase?.Count(detail=>detail!=null&&detail.ItemId>0)??0;string number=string.IsNullOrWhiteSpace(operation.FormattedOperationNumber)?Translator.GetString(StringTable.CachedString207()):operation.FormattedOperationNumber;lblOperation.Text=string.Format(Translator.GetString(StringTable.CachedString208()),number,count);}RaiseChanged();}
/// <summary>
/// Clearing the operation first means the UpdateVisibility call in SetPicked switches the panel
/// back to the filter view. Null lists and null entries are skipped.
/// </summary>
public void SetPickedItems(IEnumerable<Warehouse.Business.Entities.Item>? items){filter.Operation=null;SetPicked((items??Enumerable.Empty<Warehouse.Business.Entities.Item>()).Where(item=>item!=null).Select(item=>(item.Id,item.Name)));}
/// <summary>
/// Unlike SetPickedItems, this leaves filter.Operation as it is.
/// </summary>
public void SetPickedPartners(IEnumerable<Warehouse.Business.Entities.Partner>? partners)=>SetPicked((partners??Enumerable.Empty<Warehouse.Business.Entities.Partner>()).Where(partner=>partner!=null).Select(partner=>(partner.Id,partner.Name)));
/// <summary>
/// Replaces the whole selection. Duplicate ids keep the first name seen, so ids 4, 7, 4 give
/// PickedIds {4,7}.
/// </summary>
void SetPicked(IEnumerable<(long Id,string? Name)>picked){UpdateVisibility();filter.PickedIds.Clear();pickedNames.Clear();foreach((long id,string? name)in picked){if(!filter.PickedIds.Contains(id)){filter.PickedIds.Add(id);pickedNames[id]=name;}}RefreshPickedChips();RefreshPickResults();RaiseChanged();}
/// <summary>
/// Old rows are always removed first. Rebuilding stops there for a blank search or for sources
/// other than Items and Partners.
/// </summary>
private void RefreshPickResults(){while(pickResults.FirstChild!=null)pickResults.Remove(pickResults.FirstChild);if(string.IsNullOrWhiteSpace(txtPick.Text)||(source!=(Warehouse.Business.Labels.LabelSource.Items)&&source!=(Warehouse.Business.Labels.LabelSource.Partners)))return;
// Shows up to 20 matches for the trimmed text, with the barcode appended only when present.
// Already picked rows get a disabled button. Clicking Add calls AddPicked and then disables that
// button in place instead of rebuilding the list. `id` and `name` are copied into locals so each
// handler keeps its own row's values.
foreach(var choice in LabelRowSource.Pick(source,txtPick.Text.Trim(),null,20)){Gtk.Box row=new Gtk.Box(Gtk.Orientation.Horizontal,6);string text=string.IsNullOrWhiteSpace(choice.BarCode)?choice.Code+StringTable.CachedString209()+choice.Name:$"{choice.Code}{StringTable.CachedString209()}{choice.Name}{StringTable.CachedString209()}{choice.BarCode}";row.Append(new Gtk.Label{Text=text,Xalign=0,Hexpand=true,Ellipsize=Pango.EllipsizeMode.End});long id=choice.Id;string? name=choice.Name;bool already=filter.PickedIds.Contains(id);Gtk.Button btnAdd=new Gtk.Button{Label=already?StringTable.CachedString211():StringTable.CachedString210(),Sensitive=!already,TooltipText=already?Translator.GetString(StringTable.CachedString212()):Translator.GetString(StringTable.CachedString193())};btnAdd.Clicked+=(_,_)=>{AddPicked(id,name);btnAdd.Label=StringTable.CachedString211();btnAdd.Sensitive=false;};row.Append(btnAdd);pickResults.Append(row);}}
/// <summary>
/// Ignores ids already picked. Results are not rebuilt here because the clicked button updates
/// itself.
/// </summary>
void AddPicked(long id,string? name){if(filter.PickedIds.Contains(id))return;filter.PickedIds.Add(id);pickedNames[id]=name;RefreshPickedChips();RaiseChanged();}
/// <summary>
/// Rebuilding the results re-enables the Add button of the removed entry if it is still listed.
/// </summary>
void RemovePicked(long id){filter.PickedIds.Remove(id);pickedNames.Remove(id);RefreshPickedChips();RefreshPickResults();RaiseChanged();}
void ClearPicked(){filter.PickedIds.Clear();pickedNames.Clear();RefreshPickedChips();RefreshPickResults();RaiseChanged();}
/// <summary>
/// Chips are rebuilt from scratch, and the header shows only when something is picked. The
/// translated count is escaped before being wrapped in the markup pieces, so its text cannot break
/// the markup.
/// </summary>
void RefreshPickedChips(){while(pickedChips.FirstChild!=null)pickedChips.Remove(pickedChips.FirstChild);pickedHeader.Visible=filter.PickedIds.Count>0;lblPicked.Markup=StringTable.CachedString214()+GLib.Markup.EscapeText(string.Format(Translator.GetString(StringTable.CachedString215()),filter.PickedIds.Count))+StringTable.CachedString216();
// A chip falls back to the id as text when `pickedNames` has no entry. `captured` gives each
// remove handler its own id.
foreach(long id in filter.PickedIds){Gtk.Box chip=new Gtk.Box(Gtk.Orientation.Horizontal,2);string? name;chip.Append(new Gtk.Label{Text=pickedNames.TryGetValue(id,out name)?name:id.ToString(),Ellipsize=Pango.EllipsizeMode.End,MaxWidthChars=18});Gtk.Button btnX=new Gtk.Button{Label=StringTable.CachedString217(),HasFrame=false,TooltipText=Translator.GetString(StringTable.CachedString218())};long captured=id;btnX.Clicked+=(_,_)=>RemovePicked(captured);chip.Append(btnX);pickedChips.Append(chip);}}
/// <summary>
/// The count is updated before the event, so subscribers reading Count see the new value.
/// </summary>
void RaiseChanged(){UpdateCount();Changed?.Invoke(this,System.EventArgs.Empty);}
/// <summary>
/// An empty filter skips the query, leaves Count at 0 and shows a source-specific prompt. The
/// CashOrder prompt appears only when that source is available.
/// </summary>
void UpdateCount(){Count=0;if(filter.IsEmpty){switch(source){case Warehouse.Business.Labels.LabelSource.Items:lblCount.Text=Translator.GetString(StringTable.CachedString219());break;case Warehouse.Business.Labels.LabelSource.Partners:lblCount.Text=Translator.GetString(StringTable.CachedString220());break;case Warehouse.Business.Labels.LabelSource.CashOrder when LabelSources.IsAvailable(source):lblCount.Text=Translator.GetString(StringTable.CachedString221());break;default:lblCount.Text=string.Empty;break;}return;}
// Reaching the 2000-row limit may mean the result was capped, so 2000 rows gets the capped message
// while 1999 gets the plain one.
int rows=Count=QueryRows().Count;lblCount.Text=rows>=2000?string.Format(Translator.GetString(StringTable.CachedString223()),rows):string.Format(Translator.GetString(StringTable.CachedString222()),rows);}
static Gtk.Label CreateCaption(string text)=>new Gtk.Label{Text=text,Xalign=0,Wrap=true,MarginTop=4};
void OnItemsClicked(object? sender,System.EventArgs e)=>ShowOperation(null);
/// <summary>
/// Each keystroke cancels the pending timer and schedules a new one, so only the text present 300
/// ms after the last change is applied. Returning false makes the timeout one-shot, and `textTimer`
/// is zeroed first so the next change does not remove a finished source.
/// </summary>
void OnTextChanged(object? sender,System.EventArgs e){if(textTimer!=0)GLib.Source.Remove(textTimer);if(resetting)return;textTimer=GLib.Timeout.Add(300,()=>{textTimer=0;filter.Text=txtText.Text;RaiseChanged();return false;});}
/// <summary>
/// Index 0 or an index outside `groupIds` gives GroupId 0, meaning no group filter.
/// </summary>
void OnGroupChanged(object? sender,System.EventArgs e){if(resetting)return;filter.GroupId=cboGroup.Active>0&&cboGroup.Active<groupIds.Length?groupIds[cboGroup.Active]:0;RaiseChanged();}
void OnBarcodeToggled(object? sender,System.EventArgs e){if(resetting)return;filter.OnlyWithBarcode=chkBarcode.Active;RaiseChanged();}
/// <summary>
/// This debounce only refreshes the pick results; it does not touch the filter or raise Changed.
/// </summary>
void OnPickChanged(object? sender,System.EventArgs e){if(pickTimer!=0)GLib.Source.Remove(pickTimer);if(resetting)return;pickTimer=GLib.Timeout.Add(300,()=>{pickTimer=0;RefreshPickResults();return false;});}
/// <summary>
/// Pressing Enter in the order entry and clicking the add button share one handler.
/// </summary>
void OnOrderActivated(object? sender,System.EventArgs e)=>C();
void OnAddOrderClicked(object? sender,System.EventArgs e)=>C();
void OnClearClicked(object? sender,System.EventArgs e)=>ClearPicked();}}
