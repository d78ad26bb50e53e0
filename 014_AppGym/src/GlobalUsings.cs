// The reports' sort direction is the core's list-model one.
global using SortDirection = Warehouse.Data.Model.SortDirection;
