// Stand-in for the SMTP server the program's mails go to: starts SmtpServerHost, e.g. `--Port 2525 --Store mails`.
string Option(string name, string fallback) => args.SkipWhile(a => a != "--" + name).Skip(1).FirstOrDefault() ?? fallback;
using var server = SmtpServer.SmtpServerHost.Start(int.Parse(Option("Port", "2525")), Option("Store", "smtp-mails"));
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{server.Port}, mails kept in {server.Store}");
await Task.Delay(Timeout.Infinite);
