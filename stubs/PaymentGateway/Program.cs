// Stand-in for the cloud payment gateway: starts PaymentGatewayHost, e.g. `--Port 8089 --ClientId demo --ClientSecret demo-secret`.
await PaymentGatewayService.PaymentGatewayHost.Create(args).RunAsync();
