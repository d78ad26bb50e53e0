/*
 * Builds a GTK panel for picking kitchen modifiers for a product or group. The panel has a grid of
 * toggle buttons, a text entry with autocompletion, an add button and a remove-mode toggle. The
 * constructor fills allModifiers from persisted ProfileEntity records, or seeds and commits a
 * default set when the entities file is absent, and then builds the widgets.
 * RebuildModifierButtons shows the modifiers whose GroupsToShow contains parentCode. Toggling a
 * button edits selectedModifiers, the entry creates or extends entities, and remove mode strips
 * parentCode from matching entities. Callers read the outcome through GetSelectedNamesText,
 * NewModifiersText and Container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Localization;
using Warehouse.AxisWidgets;
using Warehouse.Business;
using Warehouse.Business.Entities;
using Warehouse.Component;
using Warehouse.Data;
using Warehouse.Presentation;
using Warehouse.Presentation.Dialogs;

namespace Restaurant
{
    public class ModifierEditor
    {
        /// <summary>
        /// When true, modifiers typed into the entry are saved to the catalogue but not added to
        /// selectedModifiers.
        /// </summary>
        private readonly bool fromGroup;
        /// <summary>
        /// First three characters of the group code, so a group code "10204" gives "102"; it
        /// decides which modifiers are shown, added to or removed from this group.
        /// </summary>
        private readonly string parentCode;
        /// <summary>
        /// Modifiers chosen for the current item; button toggles add and remove entries, and
        /// GetSelectedNamesText reads it.
        /// </summary>
        private List<ProfileEntity> selectedModifiers;
        /// <summary>
        /// Catalogue of known modifiers; it feeds both the button grid and the entry's completion
        /// list.
        /// </summary>
        private List<ProfileEntity> allModifiers;
        protected Grid modifierTable;
        protected Entry txtNewModifier;
        protected Box mainContainer;
        protected string itemName;
        protected AxisButton btnAddModifiers;
        protected AxisToggleButton btnRemoveModifiers;

        /// <summary>
        /// Null when the constructor returned early for group Id 1, because InitComponents never
        /// ran.
        /// </summary>
        public Box Container
        {
            get { return mainContainer; }
        }

        public AxisButton BtnAddModifiers
        {
            get { return btnAddModifiers; }
        }

        public string NewModifiersText
        {
            get { return txtNewModifier.Text; }
        }

        public string Title
        {
            get { return itemName; }
        }

        public ModifierEditor(ItemsGroup group, List<string> preSelectedModifiers = null, bool fromGroup = false, string itemName = "")
        {
            this.fromGroup = fromGroup;
            // Caps the title at 30 characters, so a 45-character name keeps only its first 30.
            this.itemName = itemName.Substring(0, itemName.Length > 30 ? 30 : itemName.Length);

            // Inicializamos la tabla donde se colocarán los botones
            modifierTable = new Grid
            {
                RowHomogeneous = true,
                ColumnHomogeneous = true
            };

            // Si estamos mostrando el grupo "PRODUCTOS", no se muestran los modificadores
            if (group.Id == 1)
            {
                // Leaves parentCode, both lists and every widget except the empty grid unset for
                // this group.
                return;
            }

            //Guardamos el grupo padre de los productos
            parentCode = group.Code.Substring(0, 3); // Extraemos los 3 primeros dígitos, correspondiente al grupo padre

            // Los modificadores seleccionados de este producto
            selectedModifiers = new List<ProfileEntity>();

            // Todos los modificadores existentes
            allModifiers = new List<ProfileEntity>();

            // Si tenemos modificadores pre-seleccionados (Por ejemplo a partir de una comanda de tipo takeaway), los añadimos a los seleccionados
            if (preSelectedModifiers != null)
            {
                // Runs after parentCode is set because unknown names are created with GroupsToShow
                // = parentCode. When the entities file exists, ConfigureDefaultModifierList then
                // replaces allModifiers with a new list, so the entries appended here are not kept
                // there by reference.
                AddPreSelectedModifiers(preSelectedModifiers);
            }

            // Agregamos los modificadores habituales para la cocina
            ConfigureDefaultModifierList();

            // Creación interface
            InitComponents();
        }

        private void InitComponents()
        {
            modifierTable.RowSpacing = modifierTable.ColumnSpacing = 3;

            // La primera vez inicializamos los modificadores visibles
            RebuildModifierButtons();

            // The grid is packed without expand or fill so it keeps its natural height inside the
            // stretching outer box.
            var container2 = new Box(Orientation.Vertical, 0);
            container2.PackStart(modifierTable, false, false, 0);

            mainContainer = new Box(Orientation.Vertical, 3);

            mainContainer.PackStart(container2, true, true, 0);
            var mainContainer2 = new Box(Orientation.Horizontal, 3);

            // Entry
            txtNewModifier = new Entry();

            // Screens under 600 pixels high get the font from GetString171, taller ones the font
            // from GetString172.
            if (ScreenInfo.Height < 600)
            {
                txtNewModifier.SetFontCss(ExtraFonts.FromString(StringTable.GetString171()));
            }
            else
            {
                txtNewModifier.SetFontCss(ExtraFonts.FromString(StringTable.GetString172()));
            }
            
            // Width -1 keeps the natural width; the height of 40 is scaled, so a retina scale of 2
            // requests 80 pixels.
            txtNewModifier.SetSizeRequest(-1, (int)(40 * PresentationDomain.ScreenRetinaScale));
            // The completion ListStore is a snapshot of allModifiers names, so the add and delete
            // handlers rebuild it after changing the catalogue.
            txtNewModifier.Completion = new EntryCompletion() { Model = CompletionModelData(), TextColumn = 0 };

            // Button Add
            btnAddModifiers = new AxisButton(RestaurantSession.LoadImage(StringTable.GetString188(), 32, 32), Translator.GetString(StringTable.GetString189()))
            {
                DrawBackground = true,
            };
            btnAddModifiers.SetSizeRequest((int)(120 * PresentationDomain.ScreenRetinaScale), (int)(40 * PresentationDomain.ScreenRetinaScale));
            btnAddModifiers.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnAddModifiers.Label, PangoStyle.TextSize.Small);

            btnAddModifiers.Clicked += BtnAddModifiers_Clicked;
            // Pressing Enter in the entry goes through BtnAddModifiers_Trigger, which clicks the
            // add button, so both paths share one handler.
            txtNewModifier.Activated += BtnAddModifiers_Trigger;

            // Button remove
            btnRemoveModifiers = new AxisToggleButton(RestaurantSession.LoadImage(StringTable.GetString190(), 32, 32), Translator.GetString(StringTable.GetString59()))
            {
                ImagePosition = PositionType.Left,
                DrawBackground = true,
                OpaqueBackground = false
            };
            btnRemoveModifiers.SetSizeRequest((int)(120 * PresentationDomain.ScreenRetinaScale), (int)(40 * PresentationDomain.ScreenRetinaScale));
            btnRemoveModifiers.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(btnRemoveModifiers.Label, PangoStyle.TextSize.Small);
            // Switches the grid between selecting and deleting modifiers; see
            // BtnRemoveModifiers_Toggled.
            btnRemoveModifiers.ToggledChanged += BtnRemoveModifiers_Toggled;

            // Agregamos los componentes
            var entryBox = new Box(Orientation.Horizontal, 3);
            entryBox.PackStart(txtNewModifier, true, true, 0);
            entryBox.PackStart(btnAddModifiers, false, false, 0);
            entryBox.PackStart(btnRemoveModifiers, false, false, 0);

            mainContainer2.PackStartClassic(entryBox, false, true, 2);
            // Padding of 2 * 6 = 12 pixels separates the entry row from the grid.
            mainContainer.PackStartClassic(mainContainer2, false, false, 2 * 6);

            if (AxisKeyboard.Enabled)
            {
                // On-screen keyboard bound to the entry, scaled to 0.6 on compact screens and 0.72
                // otherwise.
                var keyboard = new AxisKeyboard(txtNewModifier,
                                            RestaurantSession.CompactScreen ? 0.6 : 0.72,
                                            true,
                                            false)
                               {
                                   Halign = Align.Center
                               };

                mainContainer.PackStartClassic(keyboard, false, false, 2 * 2);
            }
        }

        private ITreeModel CompletionModelData()
        {
            // Single string column, matching TextColumn = 0 on the completion.
            var store = new ListStore(typeof (string));
            allModifiers.ForEach(c => store.AppendValues(c.Name));

            return store;
        }

        /// <summary>
        /// Método que regenera los botones de los modificadores
        /// </summary>
        public void RebuildModifierButtons()
        {
            // Eliminamos los componentes de la tabla
            foreach (Widget child in modifierTable.Children)
            {
                // Old buttons are destroyed first, so handlers attached in remove mode disappear
                // with them.
                child.Destroy();
            }

            // Five columns when the screen is 950 pixels wide or less, six when wider.
            var columns = (uint)(ScreenInfo.Width <= 950 ? 5 : 6);

            var modifiers = new List<ProfileEntity>(allModifiers.Where(MatchParenCode));
            // Case-insensitive invariant sort, so the alphabetical order does not depend on the
            // current culture.
            modifiers.Sort((c, m) => string.Compare(c.Name, m.Name, StringComparison.InvariantCultureIgnoreCase));

            // At most 35 buttons; with 40 matches, only the first 35 in alphabetical order are
            // shown.
            int limit = modifiers.Count > 35 ? 35 : modifiers.Count;

            for (int index = 0; index < limit; index++)
            {
                var button = new AxisToggleButton(modifiers[index].Name)
                {
                    DrawBackground = true
                };
                button.SetSizeRequest((int)(110 * PresentationDomain.ScreenRetinaScale), (int)(35 * PresentationDomain.ScreenRetinaScale));
                // The handlers get the entity back through CustomData.
                button.CustomData = modifiers[index];
                // Initial state is matched by name, not Id, so a modifier preselected by name
                // shows as pressed even when it is a different object.
                button.Toggled = selectedModifiers.Select(c => c.Name).Contains(modifiers[index].Name);
                button.ToggledChanged += Modifier_ToggledChanged;

                button.GtkLabel.Markup = RestaurantSession.CreatePangoStyle(button.Label, PangoStyle.TextSize.Tiny);

                // Calculamos la fila y la columna
                uint rowModifier = (uint)index / columns;
                // Index 13 with 6 columns lands on row 2, column 1.
                uint col = (uint)index % columns;

                // Agregamos nuevo modificador a la tabla
                modifierTable.AttachLegacy(button, col, col + 1, rowModifier, rowModifier + 1, AttachOptions.Expand | AttachOptions.Fill, AttachOptions.Expand | AttachOptions.Fill, 0, 0);
            }

            // Newly attached buttons are hidden until shown.
            modifierTable.ShowAll();
        }

        public string GetSelectedNamesText()
        {
            // Joins the selected names with the separator from GetString65 and returns an empty
            // string when nothing is selected.
            return String.Join(StringTable.GetString65(), selectedModifiers.Select(c => c.Name));
        }

        private void AddPreSelectedModifiers(List<string> modifiers)
        {
            foreach (string mod in modifiers)
            {
                // Existing modifiers are looked up by exact name.
                ProfileEntity modifier = ProfileEntity.FindByName(mod);

                // Si el modificador no existe en la lista de todos los modificadores, lo creamos y guardamos
                if (modifier == null)
                {
                    modifier = new ProfileEntity
                               {
                                   Name = mod,
                                   GroupsToShow = parentCode
                               };
                    // New names are persisted at once and belong only to the current parent group.
                    modifier.CommitChanges();
                    allModifiers.Add(modifier);
                }

                // Every name is appended, so a name listed twice is selected twice.
                selectedModifiers.Add(modifier);
            }
        }

        /// <summary>
        /// Método que configura los modificadores más habituales para la cocina. Si estos no existen, se crean y se añaden a la lista de modificadores disponibles
        /// </summary>
        private void ConfigureDefaultModifierList()
        {
            // A missing entities file means no modifiers have been saved yet, so the default set
            // is seeded; otherwise the saved entities are loaded.
            if (!System.IO.File.Exists(new ProfileEntity().GetEntitiesFilePath()))
            {
                // Joins every three-character group code, so each default modifier is shown under
                // every parent group.
                var parentCodeList = String.Join(StringTable.GetString191(), ItemsGroup.GetAll()
                                                                          .Where(c => c.Code.Length.Equals(3))
                                                                          .Select(c => c.Code));

                // Each default name is translated and normalised with ToFirstUpperWord, the same
                // normalisation used for typed names.
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString192()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString193()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString194()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString195()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString196()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString197()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString198()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString199()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString200()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString201()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString202()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString203()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString204()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString205()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString206()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString207()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString208()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString209()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString210()).ToFirstUpperWord(), GroupsToShow = parentCodeList });
                allModifiers.Add(new ProfileEntity{ Name = Translator.GetString(StringTable.GetString211()).ToFirstUpperWord(), GroupsToShow = parentCodeList });

                // Commits everything in allModifiers, including any entries
                // AddPreSelectedModifiers created earlier in the constructor.
                allModifiers.ForEach(c => c.CommitChanges());
            }
            else
            {
                allModifiers = new List<ProfileEntity>(ProfileEntity.GetAllEntities());
            }
        }

        private void BtnAddModifiers_Clicked(object sender, EventArgs e)
        {
            // Several modifiers can be typed at once, split on the GetString191 separator with
            // empty pieces dropped.
            foreach (string newModifier in txtNewModifier.Text.Split(new[]{StringTable.GetString191()}, StringSplitOptions.RemoveEmptyEntries))
            {
                // Whitespace-only pieces become empty here and are skipped by the next check.
                var addedModifier = newModifier.Trim();

                // Guardamos en la lista de modificadores el modificador creado a través del textbox. Se comprobará que no se dejan campos vacíos
                if (!addedModifier.Equals(string.Empty))
                {
                    addedModifier = addedModifier.ToFirstUpperWord();

                    // A name longer than 20 characters stops the whole loop. Earlier pieces stay
                    // committed, later pieces are not processed, and the grid, completion and
                    // entry text are left unchanged.
                    if (addedModifier.Length > 20)
                    {
                        MessageError.ShowDialog(Translator.GetString(StringTable.GetString212()), ErrorSeverity.Warning);
                        txtNewModifier.GrabFocus();
                        return;
                    }

                    // Compares normalised names, so typing a different case of an existing
                    // modifier reuses that entity instead of creating a duplicate.
                    ProfileEntity newAddedModifier = allModifiers.Find(c => c.Name.ToFirstUpperWord().Equals(addedModifier));

                    if (newAddedModifier != null)
                    {
                        // Extends an existing modifier's GroupsToShow with this parentCode, using
                        // the format from GetString213, so MatchParenCode now accepts it for this
                        // group.
                        newAddedModifier.GroupsToShow = string.Format(StringTable.GetString213(), newAddedModifier.GroupsToShow, parentCode);
                    }
                    else
                    {
                        newAddedModifier = new ProfileEntity
                                           {
                                               Name = addedModifier,
                                               GroupsToShow = parentCode
                                           };

                        allModifiers.Add(newAddedModifier);
                    }

                    // Si la hoja no viene del grupo de productos, se añade a los modificadores seleccionados
                    if (!fromGroup)
                    {
                        // Items are auto-selected, while group editing only grows the catalogue.
                        selectedModifiers.Add(newAddedModifier);
                    }

                    // Guardamos en el archivo el modificador a añadir
                    newAddedModifier.CommitChanges();
                }
            }

            // Actualizamos los botones de los modificadores
            RebuildModifierButtons();

            // Actualizamos el autocompletado para los modificadores recien añadidos
            txtNewModifier.Completion.Model = CompletionModelData();

            // Borramos la caja de textto
            txtNewModifier.Text = string.Empty;
        }

        /// <summary>
        /// Keeps selectedModifiers in step with the grid's toggle buttons.
        /// </summary>
        private void Modifier_ToggledChanged(object sender, EventArgs e)
        {
            // Si estamos en modo "eliminar", no se añaden los modificadores (Los modificadores se borran en el botón)
            if (btnRemoveModifiers.Toggled)
            {
                // In remove mode a press means delete, and Button_ToggledChanged handles it, so
                // the selection is left alone.
                return;
            }

            if (!(sender is AxisToggleButton theButton))
            {
                return;
            }

            // A button without an entity in CustomData yields null here.
            var theModifier = theButton.CustomData as ProfileEntity;

            // Si se activa el botón, se añade a la lista de modificadores del producto
            if (theButton.Toggled)
            {
                selectedModifiers.Add(theModifier);
            }
            else // Si no se elimina de la lista
            {
                // Removes by Id, so every duplicate of the modifier is dropped.
                selectedModifiers.RemoveAll(c => theModifier != null && c.Id == theModifier.Id);
            }
        }

        private void BtnRemoveModifiers_Toggled(object sender, EventArgs e)
        {
            // Activamos y desactivamos los componentes internos con el botón de eliminación
            txtNewModifier.Sensitive = !btnRemoveModifiers.Toggled;
            // Adding is blocked while deleting so the two modes cannot mix.
            btnAddModifiers.Enabled = !btnRemoveModifiers.Toggled;

            // Si el botón no está activado, actualizames la tabla de los botones
            if (!btnRemoveModifiers.Toggled)
            {
                // Leaving remove mode rebuilds the grid from scratch, which drops the delete
                // handlers and restores pressed states from selectedModifiers.
                RebuildModifierButtons();
            }
            else // Si el botón está activado, cambiamos el icono, la posición y el texto de cada botón
            {
                foreach (var child in modifierTable.Children)
                {
                    if (child is AxisToggleButton button)
                    {
                        // This reset happens while remove mode is already active, so
                        // Modifier_ToggledChanged returns early and selectedModifiers is
                        // untouched.
                        button.Toggled = false;

                        button.Image = RestaurantSession.LoadImage(StringTable.GetString190(), 16, 16);
                        button.ImagePosition = PositionType.Right;

                        // Añadimos al botón el evento de eliminación
                        button.ToggledChanged += Button_ToggledChanged;
                    }
                }

                modifierTable.ShowAll();
            }
        }

        /// <summary>
        /// Deletes the pressed modifier from this group, in memory and in storage.
        /// </summary>
        private void Button_ToggledChanged(object sender, EventArgs e)
        {
            if (!(sender is AxisToggleButton button))
            {
                return;
            }

            // Removing it from allModifiers hides it for the rest of this editor's life, even for
            // other groups its GroupsToShow still lists.
            allModifiers.Remove(button.CustomData as ProfileEntity);
            selectedModifiers.Remove(button.CustomData as ProfileEntity);

            foreach (var modifer in ProfileEntity.GetAllEntities())
            {
                if (string.IsNullOrEmpty(modifer.GroupsToShow))
                {
                    // Persisted modifiers left with no groups are deleted by Id as the loop passes
                    // them.
                    modifer.DeleteById(modifer.Id);
                }
                
                // The stored name is matched against the button label after replacing GetString214
                // with GetString159.
                if (modifer.Name.Replace(StringTable.GetString214(), StringTable.GetString159()).Equals(button.Label))
                {
                    var groups = modifer.GroupsToShow.Split(new[] { StringTable.GetString191() }, StringSplitOptions.RemoveEmptyEntries);
                    // Keeps every group code except this one, using exact comparison. If nothing
                    // remains, the entity is deleted on a later pass at the empty check above.
                    modifer.GroupsToShow = string.Join(StringTable.GetString191(), groups.Where(MatchGroup));
                    modifer.CommitChanges();
                }
            }

            // Actualizamos el autocompletado
            txtNewModifier.Completion.Model = CompletionModelData();

            // Hide the widget from the table
            button.Hide();
        }

        /// <summary>
        /// Wipes the catalogue and storage, then re-seeds the defaults.
        /// </summary>
        private void BtnResetModifier_Click(object sender, EventArgs e)
        {
            foreach (var modifier in allModifiers)
            {
                modifier.DeleteById(modifier.Id);
            }

            selectedModifiers = new List<ProfileEntity>();
            allModifiers = new List<ProfileEntity>();

            // The file must be gone before ConfigureDefaultModifierList runs, because its
            // existence check decides whether the defaults are recreated.
            System.IO.File.Delete(new ProfileEntity().GetEntitiesFilePath());

            ConfigureDefaultModifierList();
            RebuildModifierButtons();
        }

        private void BtnAddModifiers_Trigger(object sender, EventArgs e)
        {
            btnAddModifiers.Click(true);
        }
        
        private bool MatchParenCode(ProfileEntity modifier)
        {
            // Contains is a substring test on the whole GroupsToShow string, not a comparison of
            // separate codes.
            return modifier.GroupsToShow.Contains(parentCode);
        }

        private bool MatchGroup(string code)
        {
            // Unlike MatchParenCode, this compares a single code exactly.
            return code != parentCode;
        }
    }
}
