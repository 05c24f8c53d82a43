@echo off
net stop Jalnelio
net start Jalnelio
