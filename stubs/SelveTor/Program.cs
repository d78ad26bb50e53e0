// Stand-in for the SelveTor marketplace: starts SelveTorHost, e.g. `--Port 8088 --ApiKey demo-key --Users shop@example.com:secret`.
await SelveTorMarket.SelveTorHost.Create(args).RunAsync();
