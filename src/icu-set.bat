@echo off
rem Gives the USB network adapter named by the first argument the static address 192.168.137.1.
netsh interface ip set address name="%~1" static 192.168.137.1 255.255.255.0
exit /b %errorlevel%
