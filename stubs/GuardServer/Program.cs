// Stand-in for the Guard tunnel server: starts GuardServerHost, e.g. `--Port 7000 --ApiKey dev-key`.
await GuardServer.GuardServerHost.Create(args).RunAsync();
