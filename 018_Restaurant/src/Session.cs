// The restaurant's session values (current table, partner and item, the profile, the config, screen size, price
// rules) are 013's ShellState; 018 names them RestaurantSession and AppGlobals, so both names are that one
// class and a value set under one is read under the other.
global using RestaurantSession = App.ItemImages.ShellState;
global using AppGlobals = App.ItemImages.ShellState;
