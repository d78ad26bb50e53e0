// The names 019's page gives the front office's (013) retail profile and item grid.
global using RetailProfile = AccessRestrictions.RetailProfile;
global using Q = App.ItemImages.ItemsGridView;
global using State = Warehouse.Business.Operations.OperationState;
global using ComboDefinition = Warehouse.Business.Restaurant.Combo.ComboDefinition;
global using ISellExtenderAddin = Warehouse.Presentation.ISellExtenderAddin;
