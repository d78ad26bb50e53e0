/*
 * Adds a restaurant touch-sales module to the host application. WorkBookStartupPage offers an
 * EntityPicker page as a startup choice. MainMenuLauncher.Initialize registers ribbon groups for
 * that page type. If the main menu lacks the restaurant item, it creates the item, adds a chain of
 * three restriction nodes and inserts the item into the menu. Activating the item brings an open
 * EntityPicker page to the front or opens a new one. Menu, node and ribbon titles are passed as
 * cached delegates, so each string is translated when the delegate runs rather than when it is
 * registered.
 */
using Localization;

namespace Restaurant
{
  /// <summary>
  /// Startup page entry that opens the touch sales page in the work book.
  /// </summary>
  [global::ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/WorkBook")]
  public class WorkBookStartupPage : global::Warehouse.Presentation.StartupPage
  {
    /// <summary>
    /// Passes the translated title and the page type to the base class; the base receives the type
    /// and does not get an EntityPicker instance here.
    /// </summary>
    public WorkBookStartupPage()
      : base(global::Warehouse.Business.Translator.GetString(StringTable.GetString299()), typeof(EntityPicker))
    {
      // Chooses between two restriction node keys using the UseSalesTaxInsteadOfVAT setting, so
      // the nodes that are ensured depend on the tax mode configured at the time the page is
      // constructed.
      global::AccessRestrictions.RestrictionChecks.EnsureRestrictionNodes(global::Warehouse.Business.BusinessDomain.AppConfiguration.UseSalesTaxInsteadOfVAT ? StringTable.GetString301() : StringTable.GetString300());
    }
  }

  /// <summary>
  /// Extension that adds the 'Sales touch' entry point to the module's main menu.
  /// </summary>
  [global::ValtaTro.Addins.ExtensionAttribute("/Warehouse/Presentation/Menu")]
  public class MainMenuLauncher : global::Warehouse.Presentation.IMenuLauncher
  {
    public void Initialize(global::Warehouse.Presentation.FrmMain form)
    {
      // With a null form nothing is registered at all, not even the ribbon groups.
      if ((object) form != (object) null)
      {
        // Runs on every call that has a non-null form, even when the menu item already exists,
        // because it comes before the existence check below.
        MainMenuLauncher.RegisterRibbonGroups();
        global::Warehouse.Presentation.OS.MenuItemBase menuItemAt = form.MainMenu.FindMenuItem(global::AccessRestrictions.RestrictionChecks.MenuRestaurant, true);
        // All the remaining work happens only when the menu does not yet contain the item, so a
        // later call on a menu that already has it adds no nodes and no second item.
        if ((object) menuItemAt == null)
        {
          // The `??` assignment builds the title delegate the first time and stores it in a static
          // field, and every later call reuses that stored instance.
          menuItemAt = global::Warehouse.Presentation.PresentationDomain.OSIntegration.CreateMenuItem(global::AccessRestrictions.RestrictionChecks.MenuRestaurant, MainMenuLauncher.CallbackCache.RestaurantMenuText ?? (MainMenuLauncher.CallbackCache.RestaurantMenuText = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetRestaurantMenuTitle)), System.Array.Empty<global::Warehouse.Presentation.OS.MenuItemBase>());
          menuItemAt.SetImage(StringTable.GetString75());
          menuItemAt.Activated += new System.EventHandler(this.OnMenuItemActivated);
          // The three insertions must run in this order: the first places MenuSalesTouch after an
          // existing node, the second inserts after MenuSalesTouch, and the third inserts after
          // the node the second one added. If the order changed, a step would name an anchor that
          // is not in the tree yet.
          global::Warehouse.Business.RestrictionTree restrictionTree = global::Warehouse.Business.BusinessDomain.RestrictionTree;
          string nodeName = StringTable.GetString302();
          global::Warehouse.Business.Entities.RestrictionNode[] nodes1 = new global::Warehouse.Business.Entities.RestrictionNode[1];
          int index1 = 0;
          string name1 = global::AccessRestrictions.RestrictionChecks.MenuSalesTouch;
          System.Func<string> fallback1;
          if ((fallback1 = MainMenuLauncher.CallbackCache.SalesTouchMenuText) == null)
            fallback1 = MainMenuLauncher.CallbackCache.SalesTouchMenuText = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetSalesTouchMenuTitle);
          System.Func<string> func1 = fallback1;
          // Each new node starts with no children, and the nesting comes only from where each node
          // is inserted in the tree.
          global::Warehouse.Business.Entities.RestrictionNode[] children1 = System.Array.Empty<global::Warehouse.Business.Entities.RestrictionNode>();
          global::Warehouse.Business.Entities.RestrictionNode restrictionNode1 = new global::Warehouse.Business.Entities.RestrictionNode(name1, func1, children1);
          nodes1[index1] = restrictionNode1;
          restrictionTree.InsertAfter(nodeName, nodes1);
          global::Warehouse.Business.RestrictionTree restrictionTree2 = global::Warehouse.Business.BusinessDomain.RestrictionTree;
          string restrictionNode2 = global::AccessRestrictions.RestrictionChecks.MenuSalesTouch;
          global::Warehouse.Business.Entities.RestrictionNode[] nodes2 = new global::Warehouse.Business.Entities.RestrictionNode[1];
          int index2 = 0;
          string name2 = StringTable.GetString303();
          System.Func<string> fallback2;
          if ((fallback2 = MainMenuLauncher.CallbackCache.SalesTouchChildText) == null)
            fallback2 = MainMenuLauncher.CallbackCache.SalesTouchChildText = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetSalesTouchChildTitle);
          System.Func<string> func2 = fallback2;
          global::Warehouse.Business.Entities.RestrictionNode[] children2 = System.Array.Empty<global::Warehouse.Business.Entities.RestrictionNode>();
          global::Warehouse.Business.Entities.RestrictionNode restrictionNode3 = new global::Warehouse.Business.Entities.RestrictionNode(name2, func2, children2);
          nodes2[index2] = restrictionNode3;
          restrictionTree2.InsertAfter(restrictionNode2, nodes2);
          global::Warehouse.Business.RestrictionTree restrictionTree3 = global::Warehouse.Business.BusinessDomain.RestrictionTree;
          string nodeName1 = StringTable.GetString303();
          global::Warehouse.Business.Entities.RestrictionNode[] nodes3 = new global::Warehouse.Business.Entities.RestrictionNode[1];
          int index3 = 0;
          string name3 = StringTable.GetString304();
          System.Func<string> fallback3;
          if ((fallback3 = MainMenuLauncher.CallbackCache.SalesTouchGrandchildText) == null)
            fallback3 = MainMenuLauncher.CallbackCache.SalesTouchGrandchildText = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetSalesTouchGrandchildTitle);
          System.Func<string> func3 = fallback3;
          global::Warehouse.Business.Entities.RestrictionNode[] children3 = System.Array.Empty<global::Warehouse.Business.Entities.RestrictionNode>();
          global::Warehouse.Business.Entities.RestrictionNode restrictionNode4 = new global::Warehouse.Business.Entities.RestrictionNode(name3, func3, children3);
          nodes3[index3] = restrictionNode4;
          restrictionTree3.InsertAfter(nodeName1, nodes3);
          // The menu item is anchored on the same key used as the first restriction anchor, so the
          // menu position matches the position in the restriction tree.
          form.MainMenu.InsertAfter(StringTable.GetString302(), menuItemAt, false);
        }
      }
    }

    /// <summary>
    /// Maps the EntityPicker page type to five contextual ribbon groups. Four groups list three
    /// string keys each, and the third lists two.
    /// </summary>
    private static void RegisterRibbonGroups()
    {
      global::Warehouse.Presentation.RibbonContextualTabs.Register(typeof (EntityPicker), new global::Warehouse.Presentation.RibbonContextGroup[]
      {
        new global::Warehouse.Presentation.RibbonContextGroup(MainMenuLauncher.CallbackCache.FirstRibbonGroupTitle ?? (MainMenuLauncher.CallbackCache.FirstRibbonGroupTitle = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetFirstRibbonGroupTitle)), new string[] { StringTable.GetString305(), StringTable.GetString306(), StringTable.GetString307() }),
        new global::Warehouse.Presentation.RibbonContextGroup(MainMenuLauncher.CallbackCache.SecondRibbonGroupTitle ?? (MainMenuLauncher.CallbackCache.SecondRibbonGroupTitle = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetSecondRibbonGroupTitle)), new string[] { StringTable.GetString308(), StringTable.GetString309(), StringTable.GetString310() }),
        new global::Warehouse.Presentation.RibbonContextGroup(MainMenuLauncher.CallbackCache.ThirdRibbonGroupTitle ?? (MainMenuLauncher.CallbackCache.ThirdRibbonGroupTitle = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetThirdRibbonGroupTitle)), new string[] { StringTable.GetString311(), StringTable.GetString312() }),
        new global::Warehouse.Presentation.RibbonContextGroup(MainMenuLauncher.CallbackCache.FourthRibbonGroupTitle ?? (MainMenuLauncher.CallbackCache.FourthRibbonGroupTitle = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetFourthRibbonGroupTitle)), new string[] { StringTable.GetString313(), StringTable.GetString314(), StringTable.GetString315() }),
        new global::Warehouse.Presentation.RibbonContextGroup(MainMenuLauncher.CallbackCache.FifthRibbonGroupTitle ?? (MainMenuLauncher.CallbackCache.FifthRibbonGroupTitle = new System.Func<string>(MainMenuLauncher.CallbackCache.Instance.GetFifthRibbonGroupTitle)), new string[] { StringTable.GetString316(), StringTable.GetString317(), StringTable.GetString318() })
      });
    }

    /// <summary>
    /// Searches every open work book page and compares exact runtime types, so a page whose type
    /// only derives from EntityPicker is not matched.
    /// </summary>
    public void OnMenuItemActivated(object sender, System.EventArgs args)
    {
      for (int index = 0; index < global::Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.PagesCount; ++index)
      {
        global::Warehouse.Component.WorkBook.WorkBookPage pageAt = global::Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.GetPageAt(index);
        if (((object) pageAt).GetType() == typeof (EntityPicker))
        {
          // Selecting the existing page and returning at once means at most one page is opened for
          // each activation, and item images are not reloaded when a page is reused.
          global::Warehouse.Presentation.PresentationDomain.MainForm.WorkBook.CurrentPage = pageAt;
          return;
        }
      }
      // Item images are reloaded before the new page is created, so they are fresh when the page
      // is built.
      ItemsGrid.ReloadItemImages();
      global::Warehouse.Presentation.PresentationDomain.MainForm.AddNewPage((global::Warehouse.Presentation.WbpBase) new global::Restaurant.EntityPicker());
    }

    /// <summary>
    /// Keeps one shared instance whose methods back the title delegates. The static fields start as
    /// null and are filled the first time each delegate is needed, and after that they keep the
    /// same delegate object.
    /// </summary>
    [System.Serializable]
    private sealed class CallbackCache
    {
      public static readonly global::Restaurant.MainMenuLauncher.CallbackCache Instance = new global::Restaurant.MainMenuLauncher.CallbackCache();
      public static System.Func<string> RestaurantMenuText;
      public static System.Func<string> SalesTouchMenuText;
      public static System.Func<string> SalesTouchChildText;
      public static System.Func<string> SalesTouchGrandchildText;
      public static System.Func<string> FirstRibbonGroupTitle;
      public static System.Func<string> SecondRibbonGroupTitle;
      public static System.Func<string> ThirdRibbonGroupTitle;
      public static System.Func<string> FourthRibbonGroupTitle;
      public static System.Func<string> FifthRibbonGroupTitle;

      /// <summary>
      /// The DataHelper.SpaSaloonMode flag is read on every call, so the menu title follows the
      /// current mode rather than the mode at registration.
      /// </summary>
      internal string GetRestaurantMenuTitle()
      {
        if (!global::Warehouse.Data.DataHelper.SpaSaloonMode)
          return global::Warehouse.Business.Translator.GetString(StringTable.GetString299());
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString430());
      }

      /// <summary>
      /// Like the methods after it, this passes its string key to Translator.GetString on each call
      /// and does no caching of its own.
      /// </summary>
      internal string GetSalesTouchMenuTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString432());
      }

      internal string GetSalesTouchChildTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString433());
      }

      internal string GetSalesTouchGrandchildTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString434());
      }

      /// <summary>
      /// The five ribbon group title methods correspond, in order, to the five groups built in
      /// RegisterRibbonGroups.
      /// </summary>
      internal string GetFirstRibbonGroupTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString435());
      }

      internal string GetSecondRibbonGroupTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString436());
      }

      internal string GetThirdRibbonGroupTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString437());
      }

      internal string GetFourthRibbonGroupTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString438());
      }

      /// <summary>
      /// Supplies the title of the last ribbon group, which is created last in
      /// RegisterRibbonGroups.
      /// </summary>
      internal string GetFifthRibbonGroupTitle()
      {
        return global::Warehouse.Business.Translator.GetString(StringTable.GetString439());
      }
    }
  }
}
