// Stand-in for the sales channels' iCal feeds: starts HotelChannelFeedsHost, e.g. `--Port 8089 --Folder feeds`.
await HotelChannelFeeds.HotelChannelFeedsHost.Create(args).RunAsync();
