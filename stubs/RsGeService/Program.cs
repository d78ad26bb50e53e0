// Stand-in for the RS.GE waybill service: starts RsGeServiceHost, e.g. `--Port 8087 --User demo --Password demo`.
await RsGeWaybillService.RsGeServiceHost.Create(args).RunAsync();
