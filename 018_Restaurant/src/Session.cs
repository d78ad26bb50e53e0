// The restaurant's session values (current table, partner and item, the profile, the config, screen size, price
// rules) are 013's ShellState; 018 names them RestaurantSession and AppGlobals, so both names are that one
// class and a value set under one is read under the other.
global using RestaurantSession = App.ItemImages.ShellState;
global using AppGlobals = App.ItemImages.ShellState;
// The partner and user pickers the restaurant opens are 013's touch pickers (PartnerSelector, UserListScreen);
// its grid of items is 013's ItemsGridView in the restaurant's channel; its profile is 013's RestaurantProfile.
global using PartnerPicker = App.ItemImages.PartnerSelector;
global using UserPicker = App.ItemImages.UserListScreen;
global using ItemsGrid = App.ItemImages.ItemsGridView;
global using ItemsViewType = App.ItemImages.SaleChannel;
global using RestaurantProfile = AccessRestrictions.RestaurantProfile;
// The restaurant's add-in settings (the reservations' preview shown or not) are 013's PosConfigAddin; a question's
// answer is GTK's response.
global using AddinHost = App.ItemImages.PosConfigAddin;
global using MessageResponseType = Gtk.ResponseType;
