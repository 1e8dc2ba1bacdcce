/*
 * Asks for a signed package file and setup parameters, uploads the package to a remote device over
 * SFTP, then runs its setup script through an SSH shell, reporting progress and results in popups
 * and the progress title. The steps run in a fixed order (connect, upload, install), and each
 * failure ends the method early. The SSH helper is disposed at method exit by the using
 * declarations. A separate method forces the device to reboot.
 */
using System;
using System.IO;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Updater;

public static class TouchScreenUpdater
{
    public static void UpdateTouch(string serverIp, string address, int port)
    {
        // Stops with a popup if the dialog is cancelled or the file is gone.
        var fileName = FileNameHelper.GetOpenFileName(null, "Image file");
        if (fileName == null || !File.Exists(fileName))
        {
            MessageHelper.PopupMessage("File \"{0}\" does not exists", Ph.P(fileName));
            return;
        }

        var login = "pi";
        var password = "raspberry";
        var monitorType = "2";
        // Starts equal to the address used to connect, so unless edited the script is given the
        // same server IP.
        var newServerIp = serverIp;
        var wifiSsid = "";
        var wifiPassword = "";


        // Cancelling the dialog ends the method. The setters write edits back into these locals
        // and into the parameters, and the port text goes through int.Parse.
        if (!MessageHelper.Edit("Parameters",
                new EditableItem<string>("Login:", () => login, s => login = s),
                new EditableItem<string>("Password:", () => password, s => password = s),
                new EditableItem<string>("MonitorType (1 - Legacy 7\"(before 07.2026); 2 - 7\"; 3 - 10\"):", () => monitorType, s => monitorType = s),
                new EditableItem<string>("Server IP:", () => serverIp, s => serverIp = s),
                new EditableItem<string>("New Server IP:", () => newServerIp, s => newServerIp = s),
                new EditableItem<string>("New Gc IP:", () => address, s => address = s),
                new EditableItem<string>("New Gc Port:", () => port.ToString() ?? "", s => port = int.Parse(s)),
                new EditableItem<string>("Wi-Fi SSID:", () => wifiSsid, s => wifiSsid = s),
                new EditableItem<string>("Wi-Fi PASSWORD:", () => wifiPassword, s => wifiPassword = s))) return;

        // Output lines beginning with "###" are shown to the user without the marker.
        using var ssh = new SSHHelper(serverIp, login, password, s =>
        {
            EventsLogger.Info("TouchScreenUpdaterSSH", s);
            if (s.StartsWith("###"))
            {
                MessageHelper.PopupMessage(s.Replace("###", ""), Ph.P());
            }

            // Unlike the start-of-chunk test that ends the helper's wait, this match is
            // case-insensitive and anywhere in the chunk; it only logs.
            if (s.IndexOf("Installation complete", StringComparison.InvariantCultureIgnoreCase) > -1)
            {
                EventsLogger.Info("TouchScreenUpdater", "Обновление малины прошло успешно!");
            }
        });
        // Returning here still disposes the helper through the using declaration.
        if (!ssh.Connect())
        {
            MessageHelper.PopupMessage("Could not connect to remote device...", Ph.P(), 0xFFFF0000);
            return;
        }

        try
        {
            MessageHelper.PopupMessage("Загрузка ПО", Ph.P());
            // A failed signature check throws NotSignedException; any other error in reading the
            // package is reported as an unknown format.
            ssh.Upload(fileName, (pair, d) =>
            {
                EventsLogger.Info("TouchScreenUpdater SFTP File Copy", pair.Key);
                ProgressHelperEx.Title = $"Firmware uploading: {Path.GetFileName(pair.Key).Replace("Microsoft.", "").Replace("AspNetCore.", "")}";
                // The value is the progress before the current part. With 4 parts the last file
                // shows 75, so the bar does not reach 100 during upload.
                ProgressHelperEx.Percents = d;
            });
        }
        catch (NotSignedException)
        {
            MessageHelper.PopupMessage("File not signed.", Ph.P());
            return;
        }
        catch (Exception)
        {
            MessageHelper.PopupMessage("Error: unknown file format", Ph.P());
            return;
        }

        MessageHelper.PopupMessage("Установка ПО", Ph.P());
        // The setup script receives the new server IP, not the address used to connect.
        if (ssh.RunScripts(newServerIp, address, port, monitorType, wifiSsid, wifiPassword))
        {
            MessageHelper.PopupMessage("Установка завершена успешно", Ph.P());
        }
        else
        {
            // Reached when no completion marker arrived within the helper's ten-minute wait.
            MessageHelper.PopupMessage("Установка завершена некорректно", Ph.P());
        }
    }

    public static bool Reboot(string serverIp)
    {
        // Uses fixed credentials, not any edited in UpdateTouch.
        using var ssh = new SSHHelper(serverIp, "pi", "raspberry", s => EventsLogger.Info("TouchScreenUpdaterSSH", s));
        if (!ssh.Connect())
        {
            MessageHelper.PopupMessage("Could not connect to remote device...", Ph.P(), 0xFFFF0000);
            return false;
        }

        // Sends "reboot -f" once a second until the connection drops, at most 15 times; returns
        // true either way once connected.
        ssh.RunCommand("sudo su");
        var i = 0;
        // Isconnected only reflects the SSH client, so the loop ends as soon as the device drops
        // that connection.
        while (ssh.Isconnected && (i++ < 15))
        {
            Thread.Sleep(1000);
            ssh.RunCommand("reboot -f");
        }

        return true;
    }
}
